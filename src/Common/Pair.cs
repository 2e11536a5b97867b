using Wintellect.PowerCollections;

namespace Common {
    /// <summary>
    /// 一个静态类，用于创建Pair对象。
    /// </summary>
    public static class Pair {
        /// <summary>
        /// 创建一个默认的Pair实例，其中Pair中的元素都为null。
        /// </summary>
        /// <typeparam name="T1">Pair的第一个元素的运行时类型。</typeparam>
        /// <typeparam name="T2">Pair的第二个元素的运行时类型。</typeparam>
        /// <returns>一个默认的Pair实例，其中Pair中的元素都为null。</returns>
        public static Pair<T1, T2> CreateDefault<T1, T2>() {
            // The defaults are null only for reference types. For value types they are the zero
            // value, for example 0 for int.
            return new Pair<T1, T2>(default(T1), default(T2));
        }

        /// <summary>
        /// 使用了无约束<typeparamref name="T1"/>和<typeparamref name="T2"/>参数来创建一个Pair实例。
        /// 为了方便调用编译器的类型推断，所以定义了与<see cref="Pair{T1,T2}"/>一样的创建函数。
        /// </summary>
        /// <typeparam name="T1">Pair的第一个元素的运行时类型。</typeparam>
        /// <typeparam name="T2">Pair的第二个元素的运行时类型。</typeparam>
        /// <param name="obj1">为Pair的First赋值。</param>
        /// <param name="obj2">为Pair的Second赋值。</param>
        /// <returns>返回一个新创建的Pair实例。</returns>
        public static Pair<T1, T2> Create<T1, T2>(T1 obj1, T2 obj2) {
            // This lets the compiler infer T1 and T2 from the arguments, which a constructor call
            // cannot do.
            return new Pair<T1, T2>(obj1, obj2);
        }
    }
}
