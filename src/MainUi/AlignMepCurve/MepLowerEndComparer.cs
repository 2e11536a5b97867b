/*
 * Orders MEP curves in descending order by the Z of the first point returned from
 * GetLowerHigherEnd, so larger Z values come first. Near-equal heights, judged by the tolerant
 * AlmostEquals, are ordered by ascending element id instead.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace MainUi.AlignMepCurve
{
    /// <summary>
    /// 横管对齐标高管道排序
    /// </summary>
    [Obsolete]
    public sealed class MepLowerEndComparer : IComparer<MEPCurve>
    {
        /// <summary>
        /// This is the only instance, because the constructor is private.
        /// </summary>
        public static MepLowerEndComparer Descend { get; } = new MepLowerEndComparer();

        private MepLowerEndComparer()
        {
        }

        public int Compare(MEPCurve x, MEPCurve y)
        {
            var xLowerEnd = x.GetLowerHigherEnd().First;
            var yLowerEnd = y.GetLowerHigherEnd().First;
            // Unlike the main order, ties use ascending ids. For example, ids 7 and 9 give -1.
            if (xLowerEnd.Z.AlmostEquals(yLowerEnd.Z))
            {
                var xv = x.Id.IntegerValue;
                var yv = y.Id.IntegerValue;
                if (xv == yv)
                {
                    return 0;
                }

                if (xv < yv)
                {
                    return -1;
                }

                return 1;
            }

            // The order is inverted. For example, Z values 1.0 and 4.0 give 1, which puts the
            // curve at 4.0 ahead.
            if (xLowerEnd.Z.LessThan(yLowerEnd.Z))
            {
                return 1;
            }

            if (xLowerEnd.Z.GreaterThan(yLowerEnd.Z))
            {
                return -1;
            }

            // This is reached only when none of the three tolerant tests match. The message
            // carries the name MepHigherEndComparer.
            throw new InvalidOperationException(nameof(MepHigherEndComparer));
        }
    }
}
