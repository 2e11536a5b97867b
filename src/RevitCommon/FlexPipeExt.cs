/*
 * Extension methods for flexible pipes: the insulation lookup is handed to Mep.PipeUtil, and the
 * preferred junction type is read from the pipe's type.
 */
using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;

namespace RevitCommon
{
    /// <summary>
    ///     FlexPipe 扩展类。
    /// </summary>
    public static class FlexPipeExt
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PipeInsulation GetPipeInsulation(this FlexPipe pipe)
        {
            return Mep.PipeUtil.GetPipeInsulation(pipe);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete]
        public static PreferredJunctionType GetPreferredJunctionType(this FlexPipe pipe)
        {
            // The junction preference lives on the FlexPipeType's routing preference manager, so
            // every flex pipe of that type reports the same value.
            FlexPipeType type = pipe.FlexPipeType;
            RoutingPreferenceManager routingPreferenceManager = type.RoutingPreferenceManager;
            return routingPreferenceManager.PreferredJunctionType;
        }
    }
}
