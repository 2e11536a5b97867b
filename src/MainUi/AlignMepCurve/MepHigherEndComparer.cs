/*
 * Orders MEP curves in ascending order by the Z of the second point returned from
 * GetLowerHigherEnd. It compares with the tolerant AlmostEquals, LessThan and GreaterThan helpers.
 * Near-equal heights are ordered by ascending element id, so ties still sort in a fixed order.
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
    public sealed class MepHigherEndComparer : IComparer<MEPCurve>
    {
        /// <summary>
        /// This is the only instance, because the constructor is private.
        /// </summary>
        public static MepHigherEndComparer Ascend { get; } = new MepHigherEndComparer();

        private MepHigherEndComparer()
        {
        }

        public int Compare(MEPCurve x, MEPCurve y)
        {
            var xHigherEnd = x.GetLowerHigherEnd().Second;
            var yHigherEnd = y.GetLowerHigherEnd().Second;
            // Near-equal Z values fall through to the id order. For example, ids 12 and 30 at the
            // same height give -1.
            if (xHigherEnd.Z.AlmostEquals(yHigherEnd.Z))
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

            if (xHigherEnd.Z.LessThan(yHigherEnd.Z))
            {
                return -1;
            }

            if (xHigherEnd.Z.GreaterThan(yHigherEnd.Z))
            {
                return 1;
            }

            // This is reached only if AlmostEquals, LessThan and GreaterThan all fail to match the
            // two Z values.
            throw new InvalidOperationException(nameof(MepHigherEndComparer));
        }
    }
}
