/*
 * Collider with a rectangular cross-section, whose solid is its oriented box converted to a solid.
 * Checks try the shared line relation first and otherwise use box overlap, which follows the
 * rectangle's own shape.
 */
using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace Detection
{
    /// <summary>
    /// 表示带矩形有向包围盒的碰撞器。
    /// </summary>
    public sealed class RectObbCollider : ObbColliderBase
    {
        /// <summary>
        /// 初始化 <see cref="RectObbCollider"/> 类的新实例。
        /// </summary>
        /// <param name="line">碰撞器的基线。</param>
        /// <param name="width">截面宽度。</param>
        /// <param name="height">截面高度。</param>
        /// <param name="basisX">截面在三维模型中水平向的单位轴。</param>
        public RectObbCollider(Line line, double width, double height, XYZ basisX)
            : base(line, width, height, basisX)
        {
            this.ColliderType = ColliderType.Rectangular;
        }

        /// <summary>
        /// 获取碰撞器的实体，若不存在返回 null。
        /// </summary>
        /// <returns>碰撞器的实体。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Solid GetSolid()
        {
            // GetOBB builds the box once and caches it, so repeated calls convert the same box.
            var obb = this.GetOBB();
            if (obb == null)
            {
                return null;
            }
            return obb.ToSolid();
        }

        /// <summary>
        /// 将变换应用到当前碰撞器并创建一个新的碰撞器，返回此新碰撞器。
        /// </summary>
        /// <param name="transform">要应用于碰撞器的变换。</param>
        /// <returns>应用变换后的新碰撞器。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ICollider CreateTransformed(Transform transform)
        {
            transform.AssertNotNull("transform");
            var line = this.BaseLine.CreateTransformed(transform) as Line;
            line.AssertNotNull("line");
            // OfVector applies the transform to the axis without translation; width and height are
            // kept as they are.
            var basisX = transform.OfVector(this.BasisX);
            return new RectObbCollider(line, Width, Height, basisX);
        }
        
        /// <summary>
        /// 检查此碰撞器是否与另一个碰撞器发生碰撞。
        /// </summary>
        /// <param name="other">要检查的碰撞器。</param>
        /// <returns>
        /// 如果此碰撞器与另一个碰撞器发生碰撞，则为 true,如果未发生碰撞，则为 false；
        /// 如果无法确定，则为 null。
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool? Check(ICollider other)
        {
            // A definite answer from the line relation is returned directly; null means the box
            // test decides.
            var result = base.Check(other);
            if (result != null)
            {
                return result.Value;
            }
            
            var obb1 = this.GetOBB();
            var obb2 = other.GetOBB();
            var intersects = obb1.Intersects(obb2, Constants.CollisionTolerance);

            // Only rectangular, round and oval colliders get the box answer; any other type, such
            // as Line or Solid, ends in NotSupportedException.
            switch (other.ColliderType)
            {
                case ColliderType.Rectangular:
                case ColliderType.Round:
                case ColliderType.Oval:
                    return intersects;
            }
            throw new NotSupportedException("不支持的碰撞器类型。");
        }
    }
}
