/*
 * Static helpers that measure, resize, grow, merge and convert Revit Outline boxes, all working
 * from the outline's MinimumPoint and MaximumPoint corners. SetSize and UnionBy change the outline
 * they are given. Expand and Union build and return a new Outline instead. ToBoundingBox and
 * ToSolid turn the same two corners into a BoundingBoxXYZ or a box-shaped Solid.
 */
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
    /// <summary>
    /// 矩形框工具
    /// </summary>
    public static class OutlineUtils
    {
        /// <summary>
        ///     获取框中心位置
        /// </summary>
        public static XYZ GetCenter(Outline outline)
        {
            // The midpoint of the two corners, e.g. min (0,0,0) and max (4,2,6) give a center of
            // (2,1,3).
            return (outline.MinimumPoint + outline.MaximumPoint) / 2.0;
        }

        /// <summary>
        ///     获取框大小
        /// </summary>
        public static XYZ GetSize(Outline outline)
        {
            // Corner difference per axis, e.g. min (0,0,0) and max (4,2,6) give a size of (4,2,6).
            return (outline.MaximumPoint - outline.MinimumPoint).Abs();
        }

        public static void SetSize(Outline outline, XYZ size)
        {
            outline.AssertNotNull("outline");
            size.AssertNotNull("size");

            // The center is read before either corner is overwritten, so both new corners are
            // placed around the original center. For example, size (2,2,2) on a box centered at
            // (2,1,3) gives min (1,0,2) and max (3,2,4).
            var center = GetCenter(outline);
            var halfSize = size / 2.0;

            outline.MinimumPoint = center - halfSize;
            outline.MaximumPoint = center + halfSize;
        }

        public static BoundingBoxXYZ ToBoundingBox(Outline outline)
        {
            return new BoundingBoxXYZ
            {
                Min = outline.MinimumPoint,
                Max = outline.MaximumPoint
            };
        }

        /// <summary>
        /// Moves each corner outward by expand on every axis, so each dimension grows by twice
        /// expand; a negative value shrinks the box instead.
        /// </summary>
        public static Outline Expand(Outline outline, double expand)
        {
            var minPnt = new XYZ(outline.MinimumPoint.X - expand,
                outline.MinimumPoint.Y - expand,
                outline.MinimumPoint.Z - expand);
            var maxPnt = new XYZ(outline.MaximumPoint.X + expand,
                outline.MaximumPoint.Y + expand,
                outline.MaximumPoint.Z + expand);
            return new Outline(minPnt, maxPnt);
        }

        /// <summary>
        ///     包围盒转实体
        /// </summary>
        /// <param name="outline">Outline</param>
        /// <returns>Solid</returns>
        public static Solid ToSolid(Outline outline)
        {
            return CreationUtils.CreateBox(outline.MinimumPoint, outline.MaximumPoint);
        }

        public static void UnionBy(Outline outline, Outline other)
        {
            outline.AssertNotNull("outline");
            other.AssertNotNull("other");

            // AddPoint grows the outline just enough to contain the point, so adding both corners
            // of other makes it cover all of other.
            outline.AddPoint(other.MinimumPoint);
            outline.AddPoint(other.MaximumPoint);
        }

        public static Outline Union(Outline outline1, Outline outline2)
        {
            outline1.AssertNotNull("outline1");
            outline2.AssertNotNull("outline2");

            // Works on a copy so that outline1 keeps its own extent.
            var newOutline = new Outline(outline1);
            newOutline.AddPoint(outline2.MinimumPoint);
            newOutline.AddPoint(outline2.MaximumPoint);

            return newOutline;
        }
    }
}
