/*
 * Collision detector for one main element, built on DetectOneBase. SetRuleRecord accepts only a
 * CollisionRuleRecord whose Kind1 matches the wrapped element. Candidates are kept when the Revit
 * filter finds their geometry intersecting the main element. Their outline must also overlap the
 * main outline with zero tolerance. GetThisCollider builds the main element's collider, honouring
 * the rule's insulation setting, and keeps it in thisColliderGetter; when a ColliderCache is set,
 * colliders are shared through it by collider info. Spawn creates the same detector for another
 * element with the same IDetect.
 */
using System;

using Autodesk.Revit.DB;

using Common;

using RevitCommon;

namespace Detection
{
    internal sealed class CollisionDetectOne : DetectOneBase
    {
        public CollisionDetectOne(ElemWrap elem, IDetect detect) : this(elem, detect, null)
        {
        }

        public CollisionDetectOne(ElemWrap elem, IDetect detect, IRuleRecord ruleRecord) : base(elem, detect)
        {
            SetRuleRecord(ruleRecord);
        }

        public override void SetRuleRecord(IRuleRecord ruleRecord)
        {
            // Null is accepted only while no record is set yet; replacing an existing record with
            // null fails the type check below and throws.
            if (RuleRecord == null && ruleRecord == null)
            {
                return;
            }
            if (!(ruleRecord is CollisionRuleRecord))
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(ruleRecord), ruleRecord, typeof(CollisionRuleRecord));
            }
            // The rule's first kind must describe the main element, otherwise the record belongs
            // to another detector.
            if (!ruleRecord.Kind1.IsMatch(Elem))
            {
                throw new ArgumentException("规则条目与构件不匹配。");
            }
            RuleRecord = ruleRecord;
        }

        /// <summary>
        /// 根据主构件Elem创建针对BoundingBox过滤器。
        /// 过滤器将可能会与主构件相碰撞的构件排除在外。
        /// </summary>
        protected override ElementFilter GetBaseFilter()
        {
            return new ElementIntersectsElementFilter(EntityElem.Elem);
        }

        protected override bool FilterByOutline(ElemWrap other)
        {
            // A main element without an outline rejects every candidate.
            var boxFilter = GetThisOutline();
            if (boxFilter == null)
            {
                return false;
            }
            // A candidate without an outline is rejected; tolerance 0 means the boxes must
            // actually touch or overlap.
            return other.GetOutline() is Outline box && boxFilter.Intersects(box, 0);
        }

        protected override ICollider GetThisCollider()
        {
            if (!Getter.HasValue(thisColliderGetter))
            {
                ICollider tmpCollider = null;

                // Without a cache the collider is built directly from the element.
                if (ColliderCache == null)
                {
                    tmpCollider = Elem.Elem.GetCollider(this.RuleInsulation());
                }
                else
                {
                    var colliderInfo = GetThisColliderInfo();

                    // With a cache but a None collider type nothing is built, so null is stored as
                    // the collider.
                    if (colliderInfo.ColliderType != ColliderType.None)
                    {
                        if (!this.ColliderCache.TryGetCollider(colliderInfo, out tmpCollider))
                        {
                            tmpCollider = Elem.Elem.GetCollider(this.RuleInsulation());
                            this.ColliderCache.AddCollider(colliderInfo, tmpCollider);
                        }
                    }
                }
                Getter.SetValue(ref thisColliderGetter, tmpCollider);
            }

            return this.thisColliderGetter.Value;
        }

        protected override ColliderInfo GetThisColliderInfo()
        {
            var result = base.GetThisColliderInfo();
            // Insulation enters the cache key only when the rule asks for it and the element
            // really has insulation, so insulated and bare colliders stay separate.
            result.Insulation = this.RuleInsulation() && Elem.Insulation != null;
            result.ColliderType = ColliderType;
            return result;
        }

        protected override DetectOneBase Spawn(Element elem, IRuleRecord record)
        {
            return new CollisionDetectOne((ElemWrap)elem, Detect, record);
        }
    }
}
