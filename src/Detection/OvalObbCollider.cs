/*
 * Collider with an oval cross-section. Its solid is an oval loop, rotated to match BasisX and
 * extruded along the base line. The check tries the shared line relation first; if that is
 * undecided, it uses the rectangular oriented box from ObbColliderBase rather than the oval solid.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace Detection
{
    /// <summary>
    /// 表示带椭圆有向包围盒的碰撞器。
    /// </summary>
    public sealed class OvalObbCollider : ObbColliderBase
    {
        /// <summary>
        /// 初始化 <see cref="OvalObbCollider"/> 类的新实例。
        /// </summary>
        /// <param name="line">碰撞器的基线。</param>
        /// <param name="width">截面宽度。</param>
        /// <param name="height">截面高度。</param>
        /// <param name="basisX">截面在三维模型中水平向的单位轴。</param>
        public OvalObbCollider(Line line, double width, double height, XYZ basisX)
            : base(line, width, height, basisX)
        {
            this.ColliderType = ColliderType.Oval;
        }

        /// <summary>
        /// 获取碰撞器的实体，若不存在返回 null。
        /// </summary>
        /// <returns>碰撞器的实体。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Solid GetSolid()
        {
            // angle sets how far the oval loop is rotated about the line direction.
            double angle = 0;
            // For a vertical line, the angle of BasisX is measured from world X about the line.
            // Otherwise the section's up axis (BasisX cross direction) is measured from world Z.
            // World Z cannot lie in the section plane of a vertical line, which is why the
            // vertical case uses world X.
            if (this.BaseLine.Direction.IsVertical(Constants.AngleTolerance))
            {
                angle = XYZ.BasisX.AngleOnPlaneTo(this.BasisX, this.BaseLine.Direction);
            }
            else
            {
                var direction = this.BasisX.CrossProduct(this.BaseLine.Direction);
                angle = XYZ.BasisZ.AngleOnPlaneTo(direction, this.BaseLine.Direction);
            }
            var loop = CreationUtils.CreateOvalLoop(this.BaseLine.Origin, this.Width, this.Height, this.BaseLine.Direction, angle);
            var loops = new List<CurveLoop> { loop };
            // The solid is built anew on every call and is not cached.
            var shape = GeometryCreationUtilities.CreateExtrusionGeometry(loops, this.BaseLine.Direction, this.BaseLine.Length);
            return shape;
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
            // OfVector applies the transform without translation, so basisX stays a direction;
            // width and height carry over unchanged, and the new constructor re-checks basisX.
            var basisX = transform.OfVector(this.BasisX);
            return new OvalObbCollider(line, Width, Height, basisX);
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
            var result = base.Check(other);
            if (result != null)
            {
                return result.Value;
            }
            var obb1 = this.GetOBB();
            var obb2 = other.GetOBB();
            // Undecided cases fall back to box overlap within CollisionTolerance, which treats the
            // oval as its bounding rectangle.
            var intersects = obb1.Intersects(obb2, Constants.CollisionTolerance);
            return intersects;
        }
    }
}
