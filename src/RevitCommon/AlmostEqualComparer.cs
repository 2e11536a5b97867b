using Common;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace RevitCommon
{
    /// <summary>
    /// 自定义double相等比较器
    /// </summary>
    public sealed class AlmostEqualComparer : IEqualityComparer<double>
    {
        /// <summary>
        /// The comparer is stateless, so one shared instance is used.
        /// </summary>
        static readonly AlmostEqualComparer _default = new AlmostEqualComparer();

        /// <summary>
        /// 误差范围内相等的double比较器
        /// </summary>
        public static AlmostEqualComparer Default => _default;

        /// <summary>
        /// 比较两个double是否误差范围内相等
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(double x, double y)
        {
            // Tolerance equality is not transitive, so chained near values may not group the same
            // way in hashed sets.
            return x.AlmostEquals(y);
        }

        /// <summary>
        /// 返回常量哈希代码，使误差范围内相等的值哈希相同
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetHashCode(double obj)
        {
            // A constant hash means values that compare equal within tolerance always share a
            // bucket, so hashed lookups fall back to Equals.
            return 0;
        }
    }
}
