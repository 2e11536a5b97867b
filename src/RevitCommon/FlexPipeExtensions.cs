/*
 * Exposes FlexPipeUtils queries and the nominal-diameter setter as methods on flexible pipes. Each
 * method is a one-line forward, so its results, units and failures are those of FlexPipeUtils.
 */
using Autodesk.Revit.DB.Plumbing;
using System.Runtime.CompilerServices;

namespace RevitCommon
{
    /// <summary> 软管的扩展方法类存储类。 </summary>
    public static class FlexPipeExtensions
    {
        /// <summary> 获取保温。 </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Autodesk.Revit.DB.Plumbing.PipeInsulation GetInsulation(this FlexPipe flexPipe)
        {
            // Returns whatever FlexPipeUtils finds for the pipe's insulation; nothing is checked
            // here.
            return FlexPipeUtils.GetInsulation(flexPipe);
        }

        /// <summary> 获取延伸直径。 </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double GetDiameter(this FlexPipe flexPipe, SizeType sizeType)
        {
            // The SizeType argument is passed to FlexPipeUtils unchanged and selects which
            // diameter is reported.
            return FlexPipeUtils.GetDiameter(flexPipe, sizeType);
        }

        /// <summary> 获取开孔的直径。 </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double GetDiameterForOpening(this FlexPipe flexPipe, SizeType sizeType)
        {
            return FlexPipeUtils.GetDiameterForOpening(flexPipe, sizeType);
        }

        /// <summary> 获取外部直径。 </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double GetOutsideDiameter(FlexPipe flexPipe)
        {
            // GetOutsideDiameter, GetInsideDiameter and GetInsulationThickness take the pipe as an
            // ordinary parameter. They are called as FlexPipeExtensions.GetOutsideDiameter(pipe),
            // not pipe.GetOutsideDiameter().
            return FlexPipeUtils.GetOutsideDiameter(flexPipe);
        }

        /// <summary> 获取内部直径。 </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double GetInsideDiameter(FlexPipe flexPipe)
        {
            return FlexPipeUtils.GetInsideDiameter(flexPipe);
        }

        /// <summary> 系统自动取值公称直径，设置指定公称直径。 </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetNominalDiameter(this FlexPipe flexPipe, double diameter)
        {
            FlexPipeUtils.SetNominalDiameter(flexPipe, diameter);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double GetInsulationThickness(FlexPipe flexPipe)
        {
            return FlexPipeUtils.GetInsulationThickness(flexPipe);
        }
    }
}
