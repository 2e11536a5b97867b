/*
 * Helpers for axis-aligned Revit Outline boxes: a point test, in-place growth to cover points or
 * other outlines, and conversions to a center point, a BoundingBoxXYZ, a larger Outline and a
 * Solid. ExpandToContain changes the outline it is given, while Expand returns a new Outline and
 * leaves the original alone.
 */
using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace RevitCommon
{
    /// <summary>
    ///     Outline 类的扩展函数。
    /// </summary>
    public static class OutlineExt
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Contains(this Outline outline, XYZ point)
        {
            // Both comparisons are strict, so a point whose comparison with either corner returns
            // zero counts as outside.
            return point.PointCompareTo(outline.MinimumPoint) > 0
                && point.PointCompareTo(outline.MaximumPoint) < 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ExpandToContain(this Outline outline, XYZ point)
        {
            // Each axis is widened on its own. For example, min (0,0,0), max (1,1,1) and point
            // (2,-1,0.5) give min (0,-1,0) and max (2,1,1).
            outline.MinimumPoint = new XYZ(
                Math.Min(outline.MinimumPoint.X, point.X),
                Math.Min(outline.MinimumPoint.Y, point.Y),
                Math.Min(outline.MinimumPoint.Z, point.Z));

            outline.MaximumPoint = new XYZ(
                Math.Max(outline.MaximumPoint.X, point.X),
                Math.Max(outline.MaximumPoint.Y, point.Y),
                Math.Max(outline.MaximumPoint.Z, point.Z));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ExpandToContain(this Outline outline, Outline other)
        {
            // Covering both corners of the other outline is enough, because on each axis every
            // point of an axis-aligned box lies between those two corners.
            outline.ExpandToContain(other.MinimumPoint);
            outline.ExpandToContain(other.MaximumPoint);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ Center(this Outline outline)
        {
            return (outline.MinimumPoint + outline.MaximumPoint) / 2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BoundingBoxXYZ ToBoundingBox(this Outline outline)
        {
            return new BoundingBoxXYZ
            {
                Min = outline.MinimumPoint,
                Max = outline.MaximumPoint
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Outline Expand(this Outline outline, double expand)
        {
            // A negative expand shrinks the box by the same amount on every side.
            XYZ min = new XYZ(
                outline.MinimumPoint.X - expand,
                outline.MinimumPoint.Y - expand,
                outline.MinimumPoint.Z - expand);
            XYZ max = new XYZ(
                outline.MaximumPoint.X + expand,
                outline.MaximumPoint.Y + expand,
                outline.MaximumPoint.Z + expand);

            return new Outline(min, max);
        }

        /// <summary>
        ///     Outline 转 Solid。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Solid ToSolid(this Outline outline)
        {
            return CreationUtil.CreateBox(outline.MinimumPoint, outline.MaximumPoint);
        }
    }
}
