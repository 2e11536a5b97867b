// ReSharper disable once CheckNamespace

using System;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using Detection;

namespace Detection
{
    /// <summary>
    /// 地下室构件管综
    /// </summary>
    internal sealed class DetectOneCross : DetectOneDistanceBase
    {
        public DetectOneCross(ElemWrap elem, IDetect detect) : this(elem, detect, null)
        {
        }

        /// <summary>
        /// SetRuleRecord runs after the base constructor, so Elem is already set when Kind1.IsMatch
        /// checks it.
        /// </summary>
        public DetectOneCross(ElemWrap elem, IDetect detect, IRuleRecord ruleRecord) : base(elem, detect)
        {
            SetRuleRecord(ruleRecord);
        }

        public override void SetRuleRecord(IRuleRecord ruleRecord)
        {
            // The early return needs both the current and the new record to be null; a null record
            // passed after one has been set falls through to the type check and throws.
            if (RuleRecord == null && ruleRecord == null) { return; }

            if (!(ruleRecord is CrossRuleRecord))
            { throw ExceptionHelper.ArgumentWrongType("ruleRecord", ruleRecord, typeof(CrossRuleRecord)); }

            // A record whose Kind1 does not match this element is refused before any state
            // changes.
            if (!ruleRecord.Kind1.IsMatch(Elem))
            {
                throw new ArgumentException("规则条目与构件不匹配。");
            }

            // RuleRecord is assigned before Distance is recomputed from the same record, so both
            // always describe one rule.
            RuleRecord = ruleRecord;
            SetDistance(ruleRecord as DistanceRuleRecord);
        }

        /// <summary>
        /// Crossing is only defined for a regular MEP curve as the host; each category of the other
        /// element gets its own test.
        /// </summary>
        protected override bool IsSpatialRelationMatch(ElemWrap other)
        {
            if (!Elem.Elem.IsRegularMep())
            {
                return false;
            }

            var l1 = Elem.GetLine(false);
            if (other.Elem.IsRegularMep())
            {
                var l2 = other.GetLine(false);
                var relation = new LineRelation(l1, l2);
                // Lines within 5 degrees of each other count as parallel; for example, two pipes
                // at 3 degrees are rejected, while at 90 degrees they go on to the overlap test.
                if (!relation.Angle.RadToDeg().GreaterThan(5))
                { return false; }

                return relation.IsCrossOverlapped;
            }

            if (other.Elem.IsCategoryWall())
            {
                var tol = 0.1.DegToRad();
                // 垂直构件，不相交
                if (l1.Direction.IsVertical(tol))
                { return false; }

                var l2 = other.GetLine(false);
                if (l2 == null) { return false; }

                // The plane runs along the wall line and is vertical, so its angle to the host
                // line is 0 for a pipe running beside the wall and 90 for one passing straight
                // through it.
                var plane2 = PlaneRevit.CreateByOriginAndBasis(l2.Origin, l2.Direction, XYZ.BasisZ);
                // The angle is taken as an absolute value, so a host tilted either way is judged
                // by size alone.
                var angle = Math.Abs(plane2.AngleToVector(l1.Direction));
                var angleDeg = angle.RadToDeg();
                return angleDeg.GreaterThan(5);
            }

            if (other.Elem.IsStructuralFraming())
            {
                var l2 = other.GetLine(false);
                if (l2 == null)
                {
                    return false;
                }

                var relation = new LineRelation(l1, l2);
                if (!relation.Angle.RadToDeg().GreaterThan(5))
                { return false; }

                return relation.IsCrossOverlapped;
            }

            // Floors, ceilings and roofs are crossed only by curves that are vertical within 0.1
            // degrees.
            if (other.Elem.IsFloor() || other.Elem.IsCeiling() || other.Elem.IsRoof())
            {
                return l1.Direction.IsVertical(0.1.DegToRad());
            }

            // Columns are the opposite case: only curves that are not vertical can cross them.
            if (other.Elem.IsColumn())
            {
                return !l1.Direction.IsVertical(0.1.DegToRad());
            }

            // Any other category never counts as crossing.
            return false;
        }

        protected override DetectOneBase Spawn(Element elem, IRuleRecord record)
        {
            // The new detector shares Detect and takes the given record, so its constructor
            // repeats the type and Kind1 checks.
            return new DetectOneCross((ElemWrap)elem, Detect, record);
        }
    }
}
