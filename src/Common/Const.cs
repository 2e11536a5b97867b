namespace Common
{
    /// <summary>
    /// 常量的简短名称，取值与 <see cref="Constants"/> 相同。
    /// </summary>
    public static class Const
    {
        /// <summary>
        /// 公差，同 Constants.Epsilon
        /// </summary>
        public const double EPS = Constants.Epsilon;

        /// <summary>
        /// 角度公差（弧度，约 0.1°），同 Constants.AngleTolerance
        /// </summary>
        public const double ANGLE_TOLERANCE = Constants.AngleTolerance;

        /// <summary>
        /// 圆周率
        /// </summary>
        public const double PI = System.Math.PI;
    }
}
