/*
 * Orders direction vectors by how close they lie to their nearest coordinate axis, and orders MEP
 * curves by their direction vectors. Null or zero vectors sort first. Any other vector is reduced
 * to its smallest folded angle to X, Y and Z, and the smaller angle sorts first.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Common;

namespace RevitCommon
{
    public sealed class SurveyDirectionComparer : IComparer<XYZ>
    {
        #region Constructors

        private SurveyDirectionComparer() { }

        #endregion

        #region Properties

        public static SurveyDirectionComparer Default { get; } =
            new SurveyDirectionComparer();

        #endregion

        #region Common

        public int Compare(XYZ v1, XYZ v2)
        {
            var b1 = v1 == null || v1.IsZeroLength();
            var b2 = v2 == null || v2.IsZeroLength();
            if (b1 && b2) return 0;
            if (b1 && !b2) return -1;
            if (!b1 && b2) return 1;

            var d1 = Axises(v1);
            var d2 = Axises(v2);
            // Example: (1,0,0) scores 0 and (1,1,0) scores a quarter pi, so the axis-aligned
            // vector returns -1 against the diagonal one.
            if (d1.LessThan(d2, Constants.Epsilon)) return -1;
            if (d1.GreaterThan(d2, Constants.Epsilon)) return 1;
            return 0;
        }

        private static double Axises(XYZ a)
        {
            a.AssertNotZeroVector("vec");

            var angleX = AxisAngle(a, XYZ.BasisX);
            var angleY = AxisAngle(a, XYZ.BasisY);
            var angleZ = AxisAngle(a, XYZ.BasisZ);
            return new[] { angleX, angleY, angleZ }.Min();
        }

        /// <summary>
        /// Folds the angle from AngleTo into the range 0 to a half pi, so a vector and its reverse
        /// score the same. For example, (-1,0,0) against X gives pi, which becomes 0.
        /// </summary>
        private static double AxisAngle(XYZ a, XYZ b)
        {
            b.AssertNotZeroVector("axis");

            var v = a.AngleTo(b);
            if (v.GreaterThan(System.Math.PI, Constants.Epsilon))
            { /*钝角或优角转化为方角。*/v -= System.Math.PI; }
            else if (v.AlmostEquals(System.Math.PI, Constants.Epsilon))
            { /*平角化为0，转化为0度的方角。*/v = 0; }

            if (v.GreaterThan(System.Math.PI / 2, Constants.Epsilon))
            { /*方角此时至多为90度。优角需要转化为方角。*/v = System.Math.PI - v; }
            else if (v.AlmostEquals(System.Math.PI / 2, Constants.Epsilon))
            { /*直角正常不用转化统一使用回弧度计算。*/v = System.Math.PI / 2; }

            return v;
        }

        #endregion
    }

    public sealed class MepCurveSurveyDirectionComparer : IComparer<MEPCurve>
    {
        #region Constructors

        private MepCurveSurveyDirectionComparer() { }

        #endregion

        #region Properties

        public static MepCurveSurveyDirectionComparer Default { get; } =
            new MepCurveSurveyDirectionComparer();

        #endregion

        #region Common

        public int Compare(MEPCurve e1, MEPCurve e2)
        {
            var d1 = e1.GetDirectionVector();
            var d2 = e2.GetDirectionVector();
            // The same element compares as 0 without looking at its direction. Distinct curves are
            // ranked by the vectors that GetDirectionVector returns.
            if (e1.Id != e2.Id)
                return SurveyDirectionComparer.Default.Compare(d1, d2);
            return 0;
        }

        #endregion
    }
}
