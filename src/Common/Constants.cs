namespace Common
{
    /// <summary>
    /// 常量
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// 英尺转毫米
        /// </summary>
        public const double FootToMillimeters = 304.8;

        /// <summary>
        /// 公差
        /// </summary>
        public const double Epsilon = 1e-09;

        /// <summary>
        /// 直角
        /// </summary>
        public const double RightAngle = System.Math.PI / 2.0;

        /// <summary>
        /// 短弧公差
        /// </summary>
        public const double ShortCurveTolerance = 0.0025602645572916664;

        public const double AngleTolerance = 0.0017453292519943279;

        public const double CollisionTolerance = 0.00052338353;

        /// <summary>
        /// 0.001e-3 evaluates to 1e-6, a thousand times Epsilon.
        /// </summary>
        public const double EmpiricalTolerance = 0.001e-3;
    }
}
