/*
 * Checks one MEP element against other elements under a parallel-distance rule. The constructor
 * stores the element and detector, then SetRuleRecord validates the rule record and loads its
 * distance settings. IsSpatialRelationMatch decides, by the other element's category, whether the
 * pair counts as parallel. Spawn builds a new checker with the same detector.
 */
using System;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace Detection
{
    /// <summary>
    /// 专业内管线检测。
    /// </summary>
    internal sealed class DetectOneParallel : DetectOneDistanceBase
    {
        /// <summary>
        /// This passes a null record, so SetRuleRecord returns early when no record is already set.
        /// </summary>
        public DetectOneParallel(ElemWrap elem, IDetect detect)
            : this(elem, detect, null)
        {
            
        }

        public DetectOneParallel(ElemWrap elem, IDetect detect, IRuleRecord ruleRecord)
            : base(elem, detect)
        {
            SetRuleRecord(ruleRecord);
        }
		
        public override void SetRuleRecord(IRuleRecord ruleRecord)
        {
            // Both null means nothing changes. A null record replacing an existing one fails the
            // type check below and throws.
            if (null == RuleRecord && null == ruleRecord)
            {
                return;
            }

            if (!(ruleRecord is ParallelRuleRecord))
            {
                throw ExceptionHelper.ArgumentWrongType(
                  "ruleRecord", ruleRecord, typeof(ParallelRuleRecord));
            }

            if (!ruleRecord.Kind1.IsMatch(Elem))
            {
                throw new ArgumentException("规则条目与构件不匹配。");
            }

            RuleRecord = ruleRecord;
            // Distance settings come from the same record, so they change together with
            // RuleRecord.
            SetDistance(ruleRecord as DistanceRuleRecord);
        }

        /// <summary>
        /// 是否满足空间关系。
        /// </summary>
        protected override bool IsSpatialRelationMatch(ElemWrap other)
        {
            // Only a regular MEP element has a line to compare, so anything else never matches.
            if (!Elem.Elem.IsRegularMep())
            {
                return false;
            }

            var elemLine = Elem.GetLine();

            if (other.Elem.IsRegularMep())
            {
                var otherLine = other.GetLine();

                // 仅平行计算方向。
                var angle = elemLine.AngleTo(otherLine);
                var angleDegree = angle.RadToDeg(); 
                // The bound is strict: exactly 5 degrees does not match, unlike the wall case.
                return angleDegree.LessThan(5d);
            }

            if (other.Elem.IsCategoryWall())
            {
                if (elemLine.Direction.IsVertical())
                {
                    // A vertical run counts as parallel to any wall.
                    return true;
                }

                var otehrWallLine = other.GetLine();
                if (null == otehrWallLine)
                {
                    return false;
                }

                // The plane holds the wall line and the Z axis, which is the wall's vertical face.
                // A run within 5 degrees of it, boundary included, runs along the wall.
                var wallPlane = PlaneRevit.CreateByOriginAndBasis(
                    otehrWallLine.Origin, otehrWallLine.Direction, XYZ.BasisZ);

                var angle = Math.Abs(wallPlane.AngleToVector(elemLine.Direction));
                var angleDegree = angle.RadToDeg();

                return angleDegree.LessThan(5d) ||
                    angleDegree.AlmostEquals(5d);
            }

            if (other.Elem.IsStructuralFraming())
            {
                var otherLine = other.GetLine();
                if (null == otherLine)
                {
                    return false;
                }

                // 仅平行计算方向。
                var angle = elemLine.AngleTo(otherLine);
                var angleDegree = angle.RadToDeg();
                return angleDegree.LessThan(5d);
            }

            if (other.Elem.IsFloor() ||
                other.Elem.IsCeiling() ||
                other.Elem.IsRoof())
            {
                // Horizontal or sloped runs match floors, ceilings and roofs.
                return !elemLine.Direction.IsVertical();
            }

            if (other.Elem.IsColumn())
            {
                // Only vertical runs match columns.
                return elemLine.Direction.IsVertical();
            }

            return false;
        }

        protected override DetectOneBase Spawn(Element elem, IRuleRecord record)
        {
            return new DetectOneParallel((ElemWrap)elem, Detect, record);
        }
    }
}
