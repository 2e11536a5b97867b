/*
 * Collider with a circular cross-section of a single diameter. Its inner and outer diameters both
 * equal that diameter. Its oriented box has a square cross-section whose side is that diameter,
 * and its solid is a circle extruded along the line. Checks try the shared line relation first,
 * then fall back to box overlap.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace Detection
{
    /// <summary>
    /// 表示带圆形有向包围盒的碰撞器。
    /// </summary>
    public sealed class RoundObbCollider : ColliderBase
    {
        /// <summary>
        /// The diameter is stored as given; this class does not check its sign.
        /// </summary>
        private readonly double _diameter;

        /// <summary>
        /// 初始化 <see cref="RoundObbCollider"/> 类的新实例。
        /// </summary>
        /// <param name="line">碰撞器的基线。</param>
        /// <param name="diameter">圆形直径。</param>
        public RoundObbCollider(Line line, double diameter)
            : base(line)
        {
            this.ColliderType = ColliderType.Round;
            _diameter = diameter;
        }

        /// <summary>
        /// 获取截面直径。
        /// </summary>
        public double Diameter
        {
            get { return _diameter; }
        }

        /// <summary>
        /// 获取碰撞器的外径。
        /// </summary>
        /// <returns>碰撞器的外径。</returns>
        public override double GetCircumdiameter()
        {
            // Because the circumscribed and inscribed diameters are equal, CheckByRelation between
            // round colliders of diameters 2 and 4 gives offset and inner both equal to 3.
            return this.Diameter;
        }

        /// <summary>
        /// 获取碰撞器的内径。
        /// </summary>
        /// <returns>碰撞器的内径。</returns>
        public override double GetIndiameter()
        {
            return this.Diameter;
        }

        /// <summary>
        /// 获取碰撞器的有向包围盒。
        /// </summary>
        /// <returns>碰撞器的有向包围盒。</returns>
        public override BoundingBoxXYZ GetOBB()
        {
            // Built once and cached in Obb; the box is diameter by diameter across and as long as
            // the base line.
            if (this.Obb == null)
            {
                var length = this.BaseLine.Length;
                this.Obb = CreationUtils.CreateBoundingBox(this.Diameter, this.Diameter, length);
                var transform = Transform.CreateTranslation(this.BaseLine.Origin);
                // The section's X axis comes from GetSectionBasisX on the line direction, since a
                // circle has no axis of its own; Y is the normalized line direction and Z is X
                // crossed with Y.
                transform.BasisX = this.BaseLine.Direction.GetSectionBasisX();
                transform.BasisY = this.BaseLine.Direction.Normalize();
                transform.BasisZ = transform.BasisX.CrossProduct(transform.BasisY);
                this.Obb.Transform = transform;
            }
            return this.Obb;
        }

        /// <summary>
        /// 获取碰撞器的实体，若不存在返回 null。
        /// </summary>
        /// <returns>碰撞器的实体。</returns>
        public override Solid GetSolid()
        {
            // The radius is half the diameter, for example 1 for a diameter of 2. The loop is
            // centred at the base line's origin and extruded by the line's length, producing a new
            // solid on each call.
            var radius = this.Diameter / 2;
            var loop = CreationUtils.CreateCircleLoop(this.BaseLine.Origin, radius, this.BaseLine.Direction, 0);
            var loops = new List<CurveLoop> { loop };
            var shape = GeometryCreationUtilities.CreateExtrusionGeometry(loops, this.BaseLine.Direction, this.BaseLine.Length);
            return shape;
        }

        /// <summary>
        /// 将变换应用到当前碰撞器并创建一个新的碰撞器，返回此新碰撞器。
        /// </summary>
        /// <param name="transform">要应用于碰撞器的变换。</param>
        /// <returns>应用变换后的新碰撞器。</returns>
        public override ICollider CreateTransformed(Transform transform)
        {
            transform.AssertNotNull("transform");
            var line = this.BaseLine.CreateTransformed(transform) as Line;
            line.AssertNotNull("line");
            // Only the base line is transformed; the diameter carries over unchanged.
            return new RoundObbCollider(line, Diameter);
        }

        /// <summary>
        /// 检查此碰撞器是否与另一个碰撞器发生碰撞。
        /// </summary>
        /// <param name="other">要检查的碰撞器。</param>
        /// <returns>
        /// 如果此碰撞器与另一个碰撞器发生碰撞，则为 true,如果未发生碰撞，则为 false；
        /// 如果无法确定，则为 null。
        /// </returns>
        public override bool? Check(ICollider other)
        {
            var result = base.Check(other);
            if (result != null)
            {
                return result.Value;
            }

            var obb1 = this.GetOBB();
            var obb2 = other.GetOBB();
            // When the relation is undecided, the box is used, so its corners outside the circle
            // can count as contact.
            var intersects = obb1.Intersects(obb2, Constants.CollisionTolerance);
            return intersects;
        }
    }
}
