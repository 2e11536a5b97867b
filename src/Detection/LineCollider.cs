/*
 * A collider with no thickness: a bare segment with zero diameters and no box or solid. It tests
 * against other lines by coplanarity and distance, and against sectioned colliders by cutting its
 * segment with their solid.
 */
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace Detection
{
    /// <summary>
    /// 表示线段碰撞器。
    /// </summary>
    public sealed class LineCollider : ColliderBase
    {
        /// <summary>
        /// 初始化 <see cref="LineCollider"/> 类的新实例，所提供的线将成为碰撞器的基线。
        /// </summary>
        /// <param name="line">碰撞器的基线。</param>
        public LineCollider(Line line)
            : base(line)
        {
            this.ColliderType = ColliderType.Line;
        }

        /// <summary>
        /// 获取碰撞器的外径。
        /// </summary>
        /// <returns>碰撞器的外径。</returns>
        public override double GetCircumdiameter()
        {
            // Because both diameters are zero, when another collider runs CheckByRelation against
            // this one, offset and inner reduce to the other's own radii; for a round collider of
            // diameter 2, offset is 1.
            return 0;
        }

        /// <summary>
        /// 获取碰撞器的内径。
        /// </summary>
        /// <returns>碰撞器的内径。</returns>
        public override double GetIndiameter()
        {
            return 0;
        }

        /// <summary>
        /// 获取碰撞器的有向包围盒，若不存在返回 null。
        /// </summary>
        /// <returns>碰撞器的有向包围盒。</returns>
        public override BoundingBoxXYZ GetOBB()
        {
            return null;
        }

        /// <summary>
        /// 获取碰撞器的实体，若不存在返回 null。
        /// </summary>
        /// <returns>碰撞器的实体。</returns>
        public override Solid GetSolid()
        {
            // Returning null leaves GetSolids empty for this collider.
            return null;
        }

        /// <summary>
        /// 将变换应用到当前碰撞器并创建一个新的碰撞器，返回此新碰撞器。
        /// </summary>
        /// <param name="transform">要应用于碰撞器的变换。</param>
        /// <returns>应用变换后的新碰撞器。</returns>
        public override ICollider CreateTransformed(Transform transform)
        {
            transform.AssertNotNull("transform");
            // The cast gives null if the transformed curve is not a Line, and AssertNotNull then
            // rejects it.
            var line = this.BaseLine.CreateTransformed(transform) as Line;
            line.AssertNotNull("line");
            return new LineCollider(line);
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
            // A null other collider counts as no collision rather than unknown.
            if (other == null)
            {
                return false;
            }
            switch (other.ColliderType)
            {
                case ColliderType.Line:
                    // Two lines collide only when they lie in one plane and their distance is near
                    // zero within CollisionTolerance, that is, when they touch or cross.
                    var relation = new LineRelation(this.BaseLine, other.BaseLine);
                    return relation.IsCoplanar && relation.Distance.IsAlmostZero(Constants.CollisionTolerance);
                case ColliderType.Rectangular:
                case ColliderType.Round:
                case ColliderType.Oval:
                case ColliderType.Solid:
                    var solid = other.GetSolid();
                    // CurveSegmentsInside returns the parts of the base line inside the other
                    // solid, so any segment means the line passes through it.
                    var option = new SolidCurveIntersectionOptions();
                    option.ResultType = SolidCurveIntersectionMode.CurveSegmentsInside;
                    var intersection = solid.IntersectWithCurve(this.BaseLine, option);
                    return intersection.SegmentCount > 0;
                default:
                    // Any other collider type gives null, meaning the answer is undecided.
                    return null;
            }
        }
    }
}
