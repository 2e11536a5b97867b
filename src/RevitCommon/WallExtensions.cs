/*
 * Wraps WallUtils calls for walls; GetBottomTopElevation is an extension method returning a
 * PowerCollections Pair, while GetStackedWallMembers, which has no this parameter, is called as a
 * plain static method.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using JetBrains.Annotations;
using Wintellect.PowerCollections;

namespace RevitCommon
{
    /// <summary>
    ///     墙 的扩展类。
    /// </summary>
    public static class WallExtensions
    {
        /// <summary>获取叠合墙的构件墙列表。</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<Wall> GetStackedWallMembers([NotNull] Wall stackedWall)
        {
            return WallUtils.GetStackedWallMembers(stackedWall);
        }

        /// <summary>获取墙的顶面和底面的绝对高度。</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Pair<double, double> GetBottomTopElevation([NotNull] this Wall wall)
        {
            // Both elevations come back together in one Pair, bottom then top as the name orders
            // them.
            return WallUtils.GetBottomTopElevation(wall);
        }
    }
}
