/*
 * Decides whether an MEP curve runs parallel to a neighbouring element, for distance-based
 * adjacency checks. The rule record must be a ParallelRuleRecord whose first kind matches the
 * wrapped element, and it also supplies the distance through SetDistance. IsSpatialRelationMatch
 * applies a separate parallel test for each kind of neighbour. Spawn creates a new instance for
 * another element that shares the same detector.
 */
namespace Detection
{
    using System;
    using System.Windows;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Common;
    using RevitCommon;
    using Path = System.IO.Path;

    /// <summary>
    /// 平行相邻检测
    /// </summary>
    internal sealed class ParallelDetectOne : DistanceDetectOneBase
    {
        public ParallelDetectOne(ElemWrap elem, IDetect detect)
            : this(elem, detect, null)
        {
        }

        public ParallelDetectOne(ElemWrap elem, IDetect detect, IRuleRecord ruleRecord)
            : base(elem, detect)
        {
            SetRuleRecord(ruleRecord);
        }

        public override void SetRuleRecord(IRuleRecord ruleRecord)
        {
            // Only the case of no current and no new record is a no-op; passing null while a
            // record is already set fails the type check below and throws.
            if (RuleRecord == null && ruleRecord == null)
            {
                return;
            }

            if (!(ruleRecord is ParallelRuleRecord))
            {
                throw ExceptionHelper.ArgumentWrongType("ruleRecord", ruleRecord, typeof(ParallelRuleRecord));
            }

            if (!ruleRecord.Kind1.IsMatch(Elem))
            {
                throw new ArgumentException("规则条目与构件不匹配。");
            }

            RuleRecord = ruleRecord;
            SetDistance(ruleRecord as DistanceRuleRecord);
        }

        protected override bool IsSpatialRelationMatch(ElemWrap other)
        {
            // The checked element must itself be a regular MEP curve, otherwise nothing counts as
            // parallel to it.
            if (!Elem.Elem.IsRegularMep())
            {
                return false;
            }

            var thisLine = Elem.Elem.GetLine();

            var isRegularMep = other.Elem.IsRegularMep();
            if (isRegularMep)
            {
                var otherLine = other.Elem.GetLine();
                var angle = thisLine.AngleTo(otherLine);
                var angle2 = angle.RadToDeg();
                // Uses LessThan(5) alone, while the wall test below also accepts angles almost
                // equal to 5.
                return angle2.LessThan(5);
            }

            var isWall = other.Elem.IsCategoryWall();
            if (isWall)
            {
                if (thisLine.Direction.IsVertical())
                {
                    // 都是竖向则平行（不含斜竖）
                    return true;
                }

                var otherLine = other.Elem.GetLine();
                if (otherLine == null)
                {
                    return false;
                }

                // The wall face is treated as a vertical plane through the wall's location line,
                // spanned by its direction and Z; a run 3 degrees off that plane passes, one 8
                // degrees off does not.
                var plane = PlaneRevit.CreateByOriginAndBasis(
                    otherLine.Origin, otherLine.Direction, XYZ.BasisZ);
                var angle = Math.Abs(plane.AngleToVector(thisLine.Direction));
                var angle2 = angle.RadToDeg();

                // 管线与墙面的夹角不大于5度时，判断为平行。
                return angle2.LessThan(5) || angle2.AlmostEquals(5);
            }

            var isBeam = other.Elem.IsStructuralFraming();
            if (isBeam)
            {
                var otherLine = other.Elem.GetLine();
                if (otherLine == null)
                {
                    return false;
                }

                var angle = thisLine.AngleTo(otherLine);
                var angle2 = angle.RadToDeg();
                return angle2.LessThan(5);
            }

            var isFloor = other.Elem.IsFloor();
            var isCeiling = other.Elem.IsCeiling();
            var isRoof = other.Elem.IsRoof();
            // Any non-vertical run counts as parallel to floors, ceilings and roofs, sloped runs
            // included.
            if (isFloor || isCeiling || isRoof)
            {
                // 管线与板不垂直
                return !thisLine.Direction.IsVertical();
            }

            var isColumn = other.Elem.IsColumn();
            // Columns match only vertical runs; any other kind of neighbour never matches.
            return isColumn && thisLine.Direction.IsVertical();
        }

        protected override DetectOneBase Spawn(Element elem, IRuleRecord record)
        {
            return new ParallelDetectOne((ElemWrap)elem, Detect, record);
        }
    }
}
