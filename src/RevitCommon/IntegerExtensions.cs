using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace RevitCommon
{
    /// <summary>
    ///     提供 Integer 扩展方法的相关方法。
    /// </summary>
    public static class IntegerExtensions
    {
        /// <summary>
        ///     指定一个以毫米为单位的长度值，转换为衡量长度内部单位应用，以便在方法的 length 参数中使用。
        /// </summary>
        /// <param name="value">要转换的以毫米为单位的长度。</param>
        /// <returns>转换成衡量长度内部单位的长度。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double MmToFt(this int value)
        {
            // Revit stores lengths internally in decimal feet; 304.8 mm becomes 1.0.
            return UnitUtils.Convert(value, DisplayUnitType.DUT_MILLIMETERS, DisplayUnitType.DUT_DECIMAL_FEET);
        }

        /// <summary>
        ///     指定一个以毫米为单位的长度值，转换为衡量长度内部单位应用，以便在方法的 length 参数中使用。
        /// </summary>
        /// <param name="value">要转换的以毫米为单位的长度。</param>
        /// <returns>转换成衡量长度内部单位的长度。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double MmToFt(this long value)
        {
            // The long overload exists because the int overload does not cover long; the value is
            // converted to double.
            return UnitUtils.Convert(value, DisplayUnitType.DUT_MILLIMETERS, DisplayUnitType.DUT_DECIMAL_FEET);
        }

        /// <summary>
        ///     指定一个以度为单位的角度值，转换为度量衡内部单位的旋转，以便在方法的 angle 参数中使用。
        /// </summary>
        /// <param name="value">要转换的以度为单位的角度值。</param>
        /// <returns>转换成度量衡内部单位的旋转。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double DegToRad(this int value)
        {
            // The product is computed in double, so large degree values do not overflow; 90 gives
            // about 1.5708.
            return (value * Math.PI) / 180;
        }

        /// <summary>
        ///     指定一个以度为单位的角度值，转换为度量衡内部单位的旋转，以便在方法的 angle 参数中使用。
        /// </summary>
        /// <param name="value">要转换的以度为单位的角度值。</param>
        /// <returns>转换成度量衡内部单位的旋转。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double DegToRad(this long value)
        {
            // The long is widened to double before the multiply; 180 gives pi.
            return (value * Math.PI) / 180;
        }
    }
}
