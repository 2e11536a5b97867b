/*
 * Extension methods on the insulation-usage enum that choose which size to use and report whether
 * insulation is included.
 */
using System;
using System.Diagnostics;
using RevitCommon;

namespace MainUi.NorneRixBase
{
    public static class InsulationUsageExt
    {
        /// <summary>
        /// Values other than the two named members map to the nominal size instead of failing.
        /// </summary>
        [DebuggerStepThrough]
        public static SizeType ToSizeType(this InsulationUsage iu) => iu switch
        {
            InsulationUsage.WithInsulation => SizeType.Insulation,
            InsulationUsage.WithoutInsulation => SizeType.Outside,
            _ => SizeType.Nominal,
        };

        /// <summary>
        /// Unlike the method above, this one throws for any value other than the two named members.
        /// </summary>
        [DebuggerStepThrough]
        public static bool IfWithInsulation(this InsulationUsage iu) => iu switch
        {
            InsulationUsage.WithInsulation => true,
            InsulationUsage.WithoutInsulation => false,
            _ => throw new InvalidOperationException(nameof(IfWithInsulation)),
        };
    }
}
