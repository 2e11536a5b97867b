/*
 * Base for detectors that look for other elements within a rule distance of a straight MEP curve.
 * SetDistance must run first: it converts the record's distance into Revit internal units. The
 * base solid filter, the outline tolerance, the collider and its cache key all use that distance.
 * Candidates pass the expanded solid filter and the outline check. FinalCheck then tests them
 * against the collider's solid. IsConnectedOne treats another element as connected when every
 * element found between the two is a family instance.
 */
using System.Linq;
using Common;

using Autodesk.Revit.DB;

using RevitCommon;

namespace Detection
{
    internal abstract class DistanceDetectOneBase : DetectOneBase
    {
        /// <summary>
        /// Static, so one setting is shared by every detector.
        /// </summary>
        public static DisplayUnitType UnitType { get; set; } = DisplayUnitType.DUT_MILLIMETERS;

        /// <summary>
        /// 内部单位制下的距离。
        /// </summary>
        protected double Distance { get; private set; }

        protected DistanceDetectOneBase(ElemWrap elem, IDetect detect) : base(elem, detect)
        {
        }

        protected void SetDistance(DistanceRuleRecord ruleRecord)
        {
            // The unit comes from the named rule, which must exist; for example a distance of 50
            // with millimetres becomes about 0.164 feet internally.
            var rule = RuleManager.RulesModel.GetRule(ruleRecord.RuleName);
            rule.AssertNotNull("rule");
            Distance = UnitUtils.ConvertToInternalUnits(ruleRecord.Distance, rule.UnitType);
        }

        protected override ElementFilter GetBaseFilter()
        {
            if (!ElementPredicates.IsRegularMep(Elem.Elem))
            {
                // Only regular MEP curves can be expanded into a search solid; other elements
                // throw.
                throw new System.ArgumentException("不支持的类型。");
            }
            var mep = Elem.Elem as MEPCurve;

            // The rectangular solid is grown by Distance, using the outside size when the rule
            // counts insulation and the inside size otherwise.
            var solid = mep.GetRegularRectSolid(Distance, RuleInsulation() ? SizeType.Outside : SizeType.Inside);
            
            return new ElementIntersectsSolidFilter(solid);
        }

        protected override bool FilterByOutline(ElemWrap elem)
        {
            var boxFilter = GetThisOutline();
            if (boxFilter == null)
            {
                return false;
            }
            // Distance is the tolerance, so boxes up to that far apart still pass.
            return elem.GetOutline() is Outline box && boxFilter.Intersects(box, Distance);
        }

        protected override ICollider GetThisCollider()
        {
            // Without a cache the collider is built anew on every call.
            if (ColliderCache == null)
            {
                return Elem.Elem.GetCollider(this.Distance, this.RuleInsulation());
            }

            ICollider thisCollider = null;

            var colliderInfo = GetThisColliderInfo();

            // A None collider type yields null here, which FinalCheck's assertion then rejects.
            if (colliderInfo.ColliderType != ColliderType.None)
            {
                if (!this.ColliderCache.TryGetCollider(colliderInfo, out thisCollider))
                {
                    thisCollider = Elem.Elem.GetCollider(this.Distance, this.RuleInsulation());
                    this.ColliderCache.AddCollider(colliderInfo, thisCollider);
                }
            }
            
            return thisCollider;
        }

        protected override ColliderInfo GetThisColliderInfo()
        {
            var result = base.GetThisColliderInfo();
            // Distance is part of the cache key, so detectors with different distances never share
            // a collider.
            result.Expand = this.Distance;
            result.Insulation = this.RuleInsulation() && Elem.Insulation != null;
            result.ColliderType = ColliderType;
            return result;
        }

        protected override bool FinalCheck(ElemWrap other)
        {
            var thisCollider = GetThisCollider();
            thisCollider.AssertNotNull("thisCollider");
            Solid thisSolid = null;
            try
            {
                thisSolid = thisCollider.GetSolid();
            }
            catch (System.Exception ex)
            {
                SetError("获取主构件Collider 的 Solid 出现异常：" + ex.Message);
                return false;
            }
            var solidFilter = new ElementIntersectsSolidFilter(thisSolid);
            return solidFilter.PassesFilter(other.Elem);
        }

        protected override bool IsConnectedOne(Element other)
        {
            // Depth 2 bounds how far the connection search walks from the main element.
            var connectionDetector = new ConnectionDetector()
            {
                MaxDepth = 2
	        };

            var elementsBetween = connectionDetector.GetElementsBetween(this.Elem.Elem, other);

            // No path found means the elements are not connected.
            if (elementsBetween == null)
            {
                return false;
            }

            // Only fittings-like family instances may sit in between; an empty list also passes,
            // since All is true on no elements.
            return elementsBetween.All(elem => elem is FamilyInstance);
        }
    }
}
