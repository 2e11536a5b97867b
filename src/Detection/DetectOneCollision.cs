/*
 * Collision variant of the detector. It accepts only collision rule records whose first kind
 * matches the element. It rejects candidates whose outlines do not intersect, and it keeps this
 * element's collider in the shared cache when one exists. Its base filter tests intersection with
 * the element's solids when the element is linked, and with the element itself otherwise.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Common;
using RevitCommon;

namespace Detection
{
    /// <summary>
    /// 对单个构件的碰撞检查器。
    /// 碰撞检查的子类型之一。
    /// </summary>
    internal sealed class DetectOneCollision : DetectOneBase
    {
        #region 构造函数

        public DetectOneCollision(ElemWrap elem, IDetect detect) : this(elem, detect, null)
        {

        }

        public DetectOneCollision(ElemWrap elem, IDetect detect, IRuleRecord ruleRecord)
            : base(elem, detect)
        {
            SetRuleRecord(ruleRecord);
        }

        #endregion

        public override void SetRuleRecord(IRuleRecord ruleRecord)
        {
            // Null is accepted only while no record is set, as when the shorter constructor is
            // used. Passing null after a record exists fails the type test and throws.
            if (RuleRecord == null && ruleRecord == null)
            {
                return;
            }

            if (!(ruleRecord is CollisionRuleRecord))
            {
                throw ExceptionHelper.ArgumentWrongType("ruleRecord", ruleRecord, typeof(CollisionRuleRecord));
            }

            // A record whose first kind does not match this element throws, so a detector never
            // holds a rule meant for another kind of element.
            if (!ruleRecord.Kind1.IsMatch(Elem))
            {
                throw new System.ArgumentException("规则条目与构件不匹配。");
            }

            RuleRecord = ruleRecord;
        }


        #region BaseFilter

        protected override ElementFilter GetBaseFilter()
        {
            // For a linked element, each solid of EntityElem becomes an intersects-solid filter,
            // and a candidate passes if it intersects any of them.
            if (Elem.IsLinked)
            {
                var solids = EntityElem.GetSolids();
                var filters = solids.Select(a => new ElementIntersectsSolidFilter(a)).Cast<ElementFilter>().ToList();
                return new LogicalOrFilter(filters);
            }

            // In the same document, intersection is tested against EntityElem, so the insulation
            // element is used when it applies.
            return new ElementIntersectsElementFilter(EntityElem.Elem);
        }
        #endregion

        #region Check

        protected override bool FilterByOutline(ElemWrap other)
        {
            var outline1 = GetThisOutline();
            if (outline1 == null)
            {
                return false;
            }
            var outline2 = other.GetOutline();
            if (outline2 == null)
            {
                return false;
            }
            // Tolerance 0: the outlines must actually intersect, with no extra margin.
            return outline1.Intersects(outline2, 0);
        }

        #endregion

        #region Collider

        protected override ICollider GetThisCollider()
        {
            // Computed once per detector. If the type is None, the collider stays null, so
            // CheckByCollider skips the collider stage for every candidate.
            if (!Getter.HasValue(thisColliderGetter))
            {
                ICollider collider = null;

                if (ColliderCache == null)
                {
                    collider = Elem.GetCollider(RuleInsulation());
                }
                else
                {
                    var colliderInfo1 = GetThisColliderInfo();
                    if (colliderInfo1.ColliderType != ColliderType.None)
                    {
                        if (!ColliderCache.TryGetCollider(colliderInfo1, out collider))
                        {
                            collider = Elem.GetCollider(RuleInsulation());
                            ColliderCache.AddCollider(colliderInfo1, collider);
                        }
                    }
                }

                Getter.SetValue(ref thisColliderGetter, collider);
            }

            return thisColliderGetter.Value;
        }

        protected override ColliderInfo GetThisColliderInfo()
        {
            var colliderInfo1 = base.GetThisColliderInfo();
            // Uses the same insulation rule as the candidate's key, so both sides' colliders are
            // cached under matching conditions.
            colliderInfo1.Insulation = RuleInsulation() && Elem.Insulation != null;
            colliderInfo1.ColliderType = ColliderType;
            return colliderInfo1;
        }

        #endregion

        protected override DetectOneBase Spawn(Element elem, IRuleRecord record)
        {
            // Each stacked wall member gets a fresh detector with its own caches, sharing the same
            // IDetect and rule record.
            return new DetectOneCollision((ElemWrap)elem, Detect, record);
        }
    }
}
