/*
 * Detects whether a straight MEP curve crosses another element, on top of the distance search in
 * DistanceDetectOneBase. SetRuleRecord takes a CrossRuleRecord, checks its Kind1 against the main
 * element, then hands it to SetDistance to set the search distance. IsSpatialRelationMatch chooses
 * a test by the other element's category, using the main element's line and angle thresholds of 5
 * and 0.1 degrees. Spawn creates the same detector for another element.
 */
using System;

using Autodesk.Revit.DB;

using RevitCommon;

using Common;

namespace Detection
{
    internal sealed class CrossDetectOne : DistanceDetectOneBase
    {
        public CrossDetectOne(ElemWrap elem, IDetect detect) : this(elem, detect, null)
        {
        }

        public CrossDetectOne(ElemWrap elem, IDetect detect, IRuleRecord ruleRecord) : base(elem, detect)
        {
            SetRuleRecord(ruleRecord);
        }

        public override void SetRuleRecord(IRuleRecord ruleRecord)
        {
            // Null is accepted only while no record is set; otherwise it fails the type check and
            // throws.
            if (RuleRecord == null && ruleRecord == null)
            {
                return;
            }
            if (!(ruleRecord is CrossRuleRecord))
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(ruleRecord), ruleRecord, typeof(CrossRuleRecord));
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
            // Only a regular MEP main element has a line to test, so anything else never crosses.
            if (!ElementPredicates.IsRegularMep(Elem.Elem))
            {
                return false;
            }

            var line = RevitCommon.ElementExt.GetLine(Elem.Elem);

            if (ElementPredicates.IsRegularMep(other.Elem))
            {
                var otherline = RevitCommon.ElementExt.GetLine(other.Elem);

                var relation = new LineRelation(line, otherline);

                // Lines within 5 degrees of each other count as parallel, not crossing; for
                // example two pipes at 3 degrees give false, while pipes at 90 degrees go on to
                // the overlap test.
                if (!relation.Angle.RadToDeg().GreaterThan(5, Constants.Epsilon))
                {
                    return false;
                }

                return relation.IsCrossOverlapped;
            }

            if (ElementPredicates.IsCategoryWall(other.Elem))
            {
                // A main line within 0.1 degrees of vertical is never reported as crossing a wall.
                if (line.Direction.IsVertical(RevitCommon.DoubleExt.DegToRad(0.1)))
                {
                    return false;
                }

                var otherline = RevitCommon.ElementExt.GetLine(other.Elem);

                if (otherline == null)
                {
                    return false;
                }

                // Builds the wall's vertical plane from its line direction and the Z axis; the
                // pipe must meet that plane at more than 5 degrees, so a pipe running along the
                // wall gives about 0 and fails, one passing straight through gives 90 and matches.
                var plane = PlaneRevit.CreateByOriginAndBasis(otherline.Origin, otherline.Direction, XYZ.BasisZ);

                var angle = System.Math.Abs(plane.AngleToVector(line.Direction));

                var degree = angle.RadToDeg();

               return degree.GreaterThan(5, Constants.Epsilon);
            }

            if (ElementPredicates.IsStructuralFraming(other.Elem))
            {
                // Framing uses the same angle and overlap test as MEP curves, but first rejects
                // framing without a line.
                var otherline = RevitCommon.ElementExt.GetLine(other.Elem);

                if (otherline == null)
                {
                    return false;
                }

                var relation = new LineRelation(line, otherline);

                if (!relation.Angle.RadToDeg().GreaterThan(5, Constants.Epsilon))
                {
                    return false;
                }

                return relation.IsCrossOverlapped;
            }

            if (ElementPredicates.IsFloor(other.Elem) || 
                ElementPredicates.IsCeiling(other.Elem) ||
                ElementPredicates.IsRoof(other.Elem))
            {
                // Floors, ceilings and roofs are crossed only by vertical lines, within 0.1
                // degrees.
                return line.Direction.IsVertical(RevitCommon.DoubleExt.DegToRad(0.1));
            }

            if (ElementPredicates.IsColumn(other.Elem))
            {
                // Columns are crossed only by lines that are not vertical.
                return !line.Direction.IsVertical(RevitCommon.DoubleExt.DegToRad(0.1));
            }

            // Any other category never matches.
            return false;
        }

        protected override DetectOneBase Spawn(Element elem, IRuleRecord record)
        {
            return new CrossDetectOne((ElemWrap)elem, Detect, record);
        }
    }
}
