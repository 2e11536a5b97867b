using System;
using System.Reflection;

namespace Common
{
    /// <summary>
    /// 单例基类：T 以私有无参构造函数声明，第一次读取 Instance 时创建唯一实例（线程安全）。
    /// 用法：public sealed class A : Singleton&lt;A&gt; { private A() { } }
    /// </summary>
    /// <typeparam name="T">单例类型</typeparam>
    public abstract class Singleton<T> where T : class
    {
        private static readonly Lazy<T> instance = new Lazy<T>(create);

        protected Singleton()
        {
        }

        /// <summary>
        /// 唯一实例。
        /// </summary>
        public static T Instance => instance.Value;

        private static T create()
        {
            // The constructor is private in T, so it is found by reflection rather than new().
            ConstructorInfo ctor = typeof(T).GetConstructor(
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, Type.EmptyTypes, null);
            if (ctor == null)
            {
                throw new MissingMethodException(typeof(T).FullName, ".ctor");
            }

            return (T)ctor.Invoke(null);
        }
    }
}
