// ReSharper disable once CheckNamespace

using System;
using System.Linq;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace Detection
{
    /// <summary>
    /// 按距离进行判断的检测单件之基类
    /// </summary>
    internal abstract class DetectOneDistanceBase : DetectOneBase
    {
        /// <summary>
        /// 距离单位
        /// </summary>
        public static DisplayUnitType UnitType { get; set; } = DisplayUnitType.DUT_MILLIMETERS;

        protected DetectOneDistanceBase(ElemWrap elem, IDetect detect) : base(elem, detect)
        {
        }

        /// <summary>
        /// 距离值
        /// </summary>
        protected double Distance { get; private set; }

        protected void SetDistance(DistanceRuleRecord ruleRecord)
        {
            // The rule is looked up by name only to learn the unit its distance is written in.
            var rule = RuleManager.RulesModel.GetRule(ruleRecord.RuleName);
            rule.AssertNotNull(nameof(rule));

            // The result is in Revit internal feet; for example, 100 in millimetres becomes about
            // 0.328.
            Distance = UnitUtils.ConvertToInternalUnits(ruleRecord.Distance, rule.UnitType);
        }

        #region 公共功能

        protected override ElementFilter GetBaseFilter()
        {
            if (!Elem.Elem.IsRegularMep())
            {
                throw new ArgumentException("不支持的类型。");
            }

            var mepCurve = Elem.Elem as MEPCurve;
            // The box around the curve grows by Distance on each side and uses the outside size
            // when the rule counts insulation.
            var solid = mepCurve.GetRegularRectSolid(Distance, RuleInsulation() ? SizeType.Outside : SizeType.Inside);

            // A linked element's solid is moved into host coordinates; an identity transform is
            // skipped because it would change nothing.
            if (Elem.IsLinked && !Elem.LinkInstanceWrap.Transform.IsIdentity)
            {
                solid = SolidUtils.CreateTransformed(solid, Elem.LinkInstanceWrap.Transform);
            }

            return new ElementIntersectsSolidFilter(solid);
        }

        /// <summary>
        /// This is a cheap bounding-box test that runs first: boxes closer than Distance still
        /// pass, and a missing outline on either side rejects the pair.
        /// </summary>
        protected override bool FilterByOutline(ElemWrap elem)
        {
            var thisOutline = GetThisOutline();
            if (thisOutline == null)
            {
                return false;
            }

            var otherOutline = elem.GetOutline(false);
            if (otherOutline == null)
            { return false; }

            return thisOutline.Intersects(otherOutline, Distance);
        }

        #endregion

        #region 重载自DetectOneBase

        protected override ICollider GetThisCollider()
        {
            if (ColliderCache == null)
            {
                return Elem.GetCollider(Distance, RuleInsulation());
            }

            ICollider result = null;
            var info = GetThisColliderInfo();
            // With the cache on, a ColliderType of None leaves result null, and FinalCheck's
            // assertion then fails.
            if (info.ColliderType != ColliderType.None && !ColliderCache.TryGetCollider(info, out result))
            {
                result = Elem.GetCollider(Distance, RuleInsulation());
                ColliderCache.AddCollider(info, result);
            }

            return result;
        }

        protected override ColliderInfo GetThisColliderInfo()
        {
            var info = base.GetThisColliderInfo();
            // Expand and Insulation are part of the cache key, so colliders built for different
            // distances or insulation settings are kept apart.
            info.Expand = Distance;
            info.Insulation = RuleInsulation() && Elem.Insulation != null;
            info.ColliderType = ColliderType;

            return info;
        }

        protected override bool FinalCheck(ElemWrap other)
        {
            var thisCollider = GetThisCollider();

            thisCollider.AssertNotNull(nameof(thisCollider));

            Solid solid = null;
            try
            {
                solid = thisCollider.GetSolid();
            }
            catch (Exception e)
            {
                // A failure to build the solid is recorded through SetError and counted as no hit,
                // so the error does not stop detection.
                SetError("获取主构件Collider 的 Solid 出现异常：" + e.Message);
                return false;
            }

            if (other.IsLinked)
            {
                // A linked element is tested by Boolean intersection with its union solid; a valid
                // result solid means the two overlap.
                var otherSolid = other.GetUnionSolid(false);
                var solid3 = BooleanOperationsUtils.ExecuteBooleanOperation(solid, otherSolid, BooleanOperationsType.Intersect);
                return SolidUtilities.IsValid(solid3);
            }

            var filter = new ElementIntersectsSolidFilter(solid);
            return filter.PassesFilter(other.Elem);
        }

        protected override bool IsConnectedOne(Element other)
        {
            // The network search goes two levels deep; a chain made only of family instances
            // counts as connected, which includes an empty chain, because All returns true on an
            // empty sequence.
            var mepNetworkDetector = new MepNetworkDetector {MaxDepth = 2};
            var detectChain = mepNetworkDetector.GetElementsBetweenDfs(Elem.Elem, other);
            if (detectChain == null)
            { return false; }

            return detectChain.All(x => x is FamilyInstance);
        }

        #endregion
    }
}
