namespace Detection
{
    /// <summary>
    /// Bit flags so that a set of shapes can be tested with a single mask.
    /// </summary>
    public enum ColliderType
    {
        /// <summary>
        /// 无
        /// </summary>
        None = 0,

        /// <summary>
        /// 线
        /// </summary>
        Line = 1,

        /// <summary>
        /// 长方体
        /// </summary>
        Rectangular = 1 << 1,

        /// <summary>
        /// 圆柱
        /// </summary>
        Round = 1 << 2,

        /// <summary>
        /// 椭圆柱
        /// </summary>
        Oval = 1 << 3,

        /// <summary>
        /// 实体
        /// </summary>
        Solid = 1 << 4,

        /// <summary>
        /// 非实体
        /// </summary>
        NotSolids = Line | Rectangular | Round | Oval,

        /// <summary>
        /// 所有
        /// </summary>
        All = Line | Rectangular | Round | Oval | Solid
    }
}
