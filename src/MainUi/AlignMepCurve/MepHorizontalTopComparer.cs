/*
 * Orders MEP curves by their horizontal top elevation in ascending order, lowest top first.
 * Insulation is included or excluded according to which of the two shared instances is chosen.
 * Curves with equal tops fall back to ascending roughness and then ElemIdComparer.Descend. Each
 * input is checked before anything is measured, throwing ArgumentNullException or
 * ArgumentException on failure.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace MainUi.AlignMepCurve
{
    [Obsolete]
    public sealed class MepHorizontalTopComparer : IComparer<MEPCurve>
    {
        public static MepHorizontalTopComparer WithInsulation { get; } =
            new MepHorizontalTopComparer(InsulationUsage.WithInsulation);

        public static MepHorizontalTopComparer WithoutInsulation { get; } =
            new MepHorizontalTopComparer(InsulationUsage.WithoutInsulation);
        
        /// <summary>
        /// This is set once per instance. It drives both the top elevation and, through ToSizeType,
        /// the size used for roughness.
        /// </summary>
        private InsulationUsage _insulationUsage;

        private MepHorizontalTopComparer(InsulationUsage iu)
        {
            _insulationUsage = iu;
        }

        /// <summary>
        /// 管道对齐工具削弱处理排序，该排序方法同样提供排序功能
        /// </summary>
        public int Compare(MEPCurve x, MEPCurve y)
        {
            // Null is rejected even when both arguments are null, so no pair of nulls compares as
            // 0. There is no reference-equality shortcut, so the same element still passes through
            // every check.
            if (x == null || y == null)
            {
                throw new ArgumentNullException();
            }

            // Each curve must pass both the line-location check and the self-orthogonal check
            // before any top elevation is read.
            if (!ElementPredicates.IsLocationLine(x) || !ElementPredicates.IsLocationLine(y))
            {
                throw new ArgumentException("Location is not a line");
            }

            if (!x.IsSelfOrthogonal() || !y.IsSelfOrthogonal())
            {
                throw new ArgumentException("MepCurve element is not self-orthogonal.");
            }

            var xTop = x.GetHorizontalTopElevation(_insulationUsage);
            var yTop = y.GetHorizontalTopElevation(_insulationUsage);
            // Example of a tie: equal tops with roughness 0.1 and 0.2 give -1, so the curve with
            // smaller roughness sorts first.
            if (xTop.AlmostEquals(yTop))
            {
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

            // The order follows elevation directly. For example, tops 2.0 and 3.5 give -1, which
            // puts the lower top first.
            if (xTop.LessThan(yTop))
            {
                return -1;
            }

            return 1;
        }
    }
}
