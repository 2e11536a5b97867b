namespace RevitCommon
{
    using System;
    using System.Text;
    using Autodesk.Revit.DB;
    using System.Runtime.CompilerServices;
    using System.Diagnostics;

    /// <summary>
    /// Provides conversions for length and angle units.
    /// </summary>
    public static class UnitConversionUtils
    {
        #region Length Unit Conversions

        /// <summary>
        /// Convert imperial feet value to metric millimetre value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static double UnitFtToMm(double footValue)
        {
            // UnitUtils applies the API's own factor; 1 ft gives 304.8 mm.
            return UnitUtils.Convert(footValue,
                           DisplayUnitType.DUT_DECIMAL_FEET,
                           DisplayUnitType.DUT_MILLIMETERS);
        }


        /// <summary>
        /// Convert metric millimetre value to imperial feet value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static double UnitMmToFt(double mmValue)
        {
            // Inverse of UnitFtToMm; 304.8 mm gives 1 ft.
            return UnitUtils.Convert(
               mmValue,
                           DisplayUnitType.DUT_MILLIMETERS,
                           DisplayUnitType.DUT_DECIMAL_FEET);
        }

        /// <summary>
        /// Convert imperial feet value to metric meter value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static double UnitFtToMeter(double footValue)
        {
            // 1 ft gives 0.3048 m.
            return UnitUtils.Convert(footValue,
                           DisplayUnitType.DUT_DECIMAL_FEET,
                           DisplayUnitType.DUT_METERS);
        }


        /// <summary>
        /// Convert metric meter value to imperial feet value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static double UnitMeterToFt(double meterValue)
        {
            // Inverse of UnitFtToMeter; 1 m gives about 3.2808 ft.
            return UnitUtils.Convert(
                        meterValue,
                           DisplayUnitType.DUT_METERS,
                           DisplayUnitType.DUT_DECIMAL_FEET);
        }
        #endregion

        #region Angle Unit Conversions

        /// <summary>
        /// Convert angle in radian to angle in degree.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static double UnitRadToDeg(double radianValue)
        {
            // Same result as RadToDeg but through the API's unit tables; PI rad gives 180.
            return UnitUtils.Convert(
                        radianValue,
                           DisplayUnitType.DUT_RADIANS,
                           DisplayUnitType.DUT_DECIMAL_DEGREES);
        }
        
        /// <summary>
        /// Convert angle in degree to angle in radian.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static double UnitDegToRad(double degreeValue)
        {
            // 180 degrees gives PI radians.
            return UnitUtils.Convert(degreeValue,
                           DisplayUnitType.DUT_DECIMAL_DEGREES,
                           DisplayUnitType.DUT_RADIANS);
        }

        /// <summary>
        /// Convert angle in radian to angle in degree using System.Math.PI.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static double RadToDeg(double radianValue)
        {
            // Plain arithmetic with no API call; PI/2 gives 90.
            return radianValue * 180.0 / Math.PI;
        }

        /// <summary>
        /// Convert angle in degree to angle in radian using System.Math.PI.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static double DegToRad(double degreeValue)
        {
            // 90 gives about 1.5708.
            return degreeValue * Math.PI / 180.0;
        }
        #endregion
    }
}
