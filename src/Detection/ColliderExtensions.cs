/*
 * Adds a GetSection extension method to the round, rectangular and oval colliders. Each overload
 * forwards to ColliderUtils.GetSection, which picks the section shape from the runtime type and
 * orients it from the collider's base line and element.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Common;
using RevitCommon;

namespace Detection
{
    /// <summary>
    /// 表示碰撞器的扩展方法。
    /// </summary>
    public static class ColliderExtensions
    {
        /// <summary>
        /// 获取表示碰撞器截面的抽象截面类。
        /// </summary>
        /// <param name="collider">要获取抽象截面类的碰撞器。</param>
        /// <returns>碰撞器的抽象截面类。</returns>
        [MethodImpl(MethodImplOptions.NoInlining), DebuggerNonUserCode(), DebuggerStepThrough()]
        public static ISection GetSection(this RoundObbCollider collider)
        {
            // Overloads exist only for these three types, because ColliderUtils.GetSection throws
            // NotSupportedException for any other collider.
            return ColliderUtils.GetSection(collider);
        }

        /// <summary>
        /// 获取表示碰撞器截面的抽象截面类。
        /// </summary>
        /// <param name="collider">要获取抽象截面类的碰撞器。</param>
        /// <returns>碰撞器的抽象截面类。</returns>
        [MethodImpl(MethodImplOptions.NoInlining), DebuggerNonUserCode(), DebuggerStepThrough()]
        public static ISection GetSection(this RectObbCollider collider)
        {
            return ColliderUtils.GetSection(collider);
        }

        /// <summary>
        /// 获取表示碰撞器截面的抽象截面类。
        /// </summary>
        /// <param name="collider">要获取抽象截面类的碰撞器。</param>
        /// <returns>碰撞器的抽象截面类。</returns>
        [MethodImpl(MethodImplOptions.NoInlining), DebuggerNonUserCode(), DebuggerStepThrough()]
        public static ISection GetSection(this OvalObbCollider collider)
        {
            return ColliderUtils.GetSection(collider);
        }
    }
}
