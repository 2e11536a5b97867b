/*
 * Pairs how a bend is dimensioned with how its net distance is measured, so the two travel
 * together as one value.
 */
using System.Runtime.CompilerServices;

namespace MepConnection
{
    /// <summary>
    /// 限定组合：翻弯的尺寸标注方式，与翻弯的综合角度方式
    /// </summary>
    public struct OsbDimensionInfo
    {
        /// <summary>
        /// Calling this() first zero-initialises the struct, which the compiler requires before
        /// auto-properties can be assigned; a default instance holds both modes at zero.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public OsbDimensionInfo(DimensionMode dimMode, NetDistDimMode netDistMode)
            : this()
        {
            DimMode = dimMode;
            NetDistMode = netDistMode;
        }

        public DimensionMode DimMode
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            private set;
        }

        public NetDistDimMode NetDistMode
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            private set;
        }
    }
}
