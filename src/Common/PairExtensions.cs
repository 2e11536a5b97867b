using JetBrains.Annotations;
using Wintellect.PowerCollections;

namespace Common {
    /// <summary>
    /// PairExtensions是一个为<see cref="Pair{T1,T2}"/>类型做辅助功能的静态类。
    /// </summary>
    public static class PairExtensions {
        /// <summary>
        /// 判断Pair实例的两个元素是否<b>都</b>为null。
        /// </summary>
        /// <typeparam name="TFirst">Pair的第一个元素的运行时类型。</typeparam>
        /// <typeparam name="TSecond">Pair的第二个元素的运行时类型。</typeparam>
        /// <param name="pair">Pair实例。</param>
        /// <returns>都为null返回true，否则返回false。</returns>
        public static bool IsAllNull<TFirst, TSecond>([NotNull] this Pair<TFirst, TSecond> pair) where TFirst : class where TSecond : class {
            // The class constraints allow comparison with null. Pairs of value types cannot use
            // this method.
            return pair.First == null && pair.Second == null;
        }

        /// <summary>
        /// 判断Pair实例中的元素<b>是否</b>为null。
        /// </summary>
        /// <typeparam name="TFirst">Pair的第一个元素的运行时类型。</typeparam>
        /// <typeparam name="TSecond">Pair的第二个元素的运行时类型。</typeparam>
        /// <param name="pair">Pair实例。</param>
        /// <returns>是任意一个null返回true，否则返回false。</returns>
        public static bool IsAnyNull<TFirst, TSecond>([NotNull] this Pair<TFirst, TSecond> pair) where TFirst : class where TSecond : class {
            // This returns true when either element is null, including when both are.
            return pair.First == null || pair.Second == null;
        }

        /// <summary>
        /// 重置Pair实例中的所有元素都为null。
        /// </summary>
        /// <typeparam name="TFirst">Pair的第一个元素的运行时类型。</typeparam>
        /// <typeparam name="TSecond">Pair的第二个元素的运行时类型。</typeparam>
        /// <param name="pair">Pair实例。</param>
        public static void Reset<TFirst, TSecond>([NotNull] this Pair<TFirst, TSecond> pair) {
            // This uses default values, so value-type elements become their zero value rather than
            // null.
            pair.First = default(TFirst);
            pair.Second = default(TSecond);
        }
    }
}
