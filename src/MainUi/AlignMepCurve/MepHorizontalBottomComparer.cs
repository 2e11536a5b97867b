/*
 * Orders regular, self-orthogonal MEP curves by their horizontal bottom elevation, with the
 * highest bottom first. Insulation is included or excluded depending on which of the two shared
 * instances is used. Curves with equal bottoms are ordered by ascending roughness, then by
 * ElemIdComparer.Descend.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace MainUi.AlignMepCurve
{
    [Obsolete]
    public sealed class MepHorizontalBottomComparer : IComparer<MEPCurve>
    {
        public static MepHorizontalBottomComparer WithInsulation { get; } =
            new MepHorizontalBottomComparer(InsulationUsage.WithInsulation);

        public static MepHorizontalBottomComparer WithoutInsulation { get; } =
            new MepHorizontalBottomComparer(InsulationUsage.WithoutInsulation);

        /// <summary>
        /// This is fixed per instance. It selects both the elevation measure and, through
        /// ToSizeType, the size used when reading roughness.
        /// </summary>
        private InsulationUsage _insulationUsage;

        private MepHorizontalBottomComparer(InsulationUsage iu)
        {
            _insulationUsage = iu;
        }

        /// <summary>
        /// 管道对齐工具削弱处理排序，该排序方法同样提供排序功能
        /// </summary>
        public int Compare(MEPCurve x, MEPCurve y)
        {
            // Reference-equal inputs return 0 before any assertion runs, so comparing an element
            // with itself skips validation.
            if (x == y)
            {
                return 0;
            }

            // Both curves are validated before any elevation or roughness is read.
            x.AssertRegularMep();
            y.AssertRegularMep();
            x.AssertSelfOrthogonal("x");
            y.AssertSelfOrthogonal("y");

            var xBottom = x.GetHorizontalBottomElevation(_insulationUsage);
            var yBottom = y.GetHorizontalBottomElevation(_insulationUsage);
            if (xBottom.AlmostEquals(yBottom))
            {
                // When bottoms tie, the curve with the smaller roughness returns -1 and sorts
                // first.
                var xR = x.GetSelfRoughness(_insulationUsage.ToSizeType());
                var yR = y.GetSelfRoughness(_insulationUsage.ToSizeType());
                if (xR.AlmostEquals(yR))
                {
                    return ElemIdComparer.Descend.Compare(x, y);
                }

                if (xR.LessThan(yR))
                {
                    return -1;
                }

                return 1;
            }

            // The result is inverted relative to elevation. For example, bottoms 2.0 and 3.5 give
            // 1, so an ascending sort places the higher-bottomed curve first.
            if (xBottom.LessThan(yBottom))
            {
                return 1;
            }

            return -1;
        }
    }
}
