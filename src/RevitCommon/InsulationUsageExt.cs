/*
 * Converts an InsulationUsage value into a SizeType or a yes/no flag. DebuggerStepThrough makes
 * the debugger step over these helpers.
 */
using System;
using System.Diagnostics;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
    public static class InsulationUsageExt
    {
        [DebuggerStepThrough]
        public static SizeType ToSizeType(this InsulationUsage iu)
        {
            switch (iu)
            {
                case InsulationUsage.WithInsulation:
                    return SizeType.Insulation;
                case InsulationUsage.WithoutInsulation:
                    return SizeType.Outside;
                // Any value other than the two named ones, including an undefined cast value, maps
                // to Nominal instead of failing.
                default:
                    return SizeType.Nominal;
            }
        }

        [DebuggerStepThrough]
        public static bool IfWithInsulation(this InsulationUsage iu)
        {
            switch (iu)
            {
                case InsulationUsage.WithInsulation:
                    return true;
                case InsulationUsage.WithoutInsulation:
                    return false;
                // Unlike ToSizeType, any value other than the two named ones throws here.
                default:
                    throw new InvalidOperationException(nameof(IfWithInsulation));
            }
        }
    }
}
