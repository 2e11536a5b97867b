/*
 * Helpers for Revit BoundingBoxXYZ cover size and half-extents, points on faces and corners,
 * containment, growing, and conversion to an Outline, a Solid or an intersection test. Several of
 * them forward to BoundingBoxXyzUtils. Min and Max are read as coordinates in the box's own space.
 * Methods that return model points therefore push them through bbox.Transform, while Contains and
 * ExpandToContain pull incoming points back with Transform.Inverse before comparing. Expand and
 * ExpandToContain change the given box in place and leave Transform untouched.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Common;
using Common.Collections;
using Transaction = Autodesk.Revit.DB.Transaction;

namespace RevitCommon
{
    public static class BoundingBoxXyzExt
    {
        #region Lengths
        /// <summary>
        /// Per-axis size comes from BoundingBoxXyzUtils.GetSize, the same call MinLength uses.
        /// </summary>
        public static XYZ Lengths(this BoundingBoxXYZ bbox)
        {
            return BoundingBoxXyzUtils.GetSize(bbox);
        }
        #endregion Lengths

        #region GetExtents
        /// <summary>
        /// 返回到中心点的距离, 和BoundingBoxXYZ在Local空间中
        /// </summary>
        /// <param name="bbox"></param>
        /// <returns></returns>
        public static XYZ GetExtents(this BoundingBoxXYZ bbox)
        {
            // Half of Max minus Min on each axis is passed through Abs; for Min (0,0,0) and Max
            // (4,2,6) the result is (2,1,3).
            return ((bbox.Max - bbox.Min) / 2)
                .Abs();
        }
        #endregion GetExtents

        #region GetPointOnFace
        /// <summary>
        /// The center plus or minus the extents on the named axes gives a local point, which
        /// Transform.OfPoint moves into model space. With an identity transform, Min (0,0,0), Max
        /// (4,2,6) and MaxX_MinY_MinZ, the center (2,1,3) plus (2,-1,-3) gives (4,0,0).
        /// </summary>
        public static XYZ GetPoint(BoundingBoxXYZ bbox, BoxPosition position)
        {
            XYZ center = (bbox.Min + bbox.Max) / 2;
            XYZ extents = bbox.GetExtents();

            switch (position)
            {
                case BoxPosition.Center:
                    return bbox.Transform.OfPoint(center);

                case BoxPosition.MinX:
                    return bbox.Transform.OfPoint(center + new XYZ(-extents.X, 0, 0));

                case BoxPosition.MaxX:
                    return bbox.Transform.OfPoint(center + new XYZ(extents.X, 0, 0));

                case BoxPosition.MinY:
                    return bbox.Transform.OfPoint(center + new XYZ(0, -extents.Y, 0));

                case BoxPosition.MaxY:
                    return bbox.Transform.OfPoint(center + new XYZ(0, extents.Y, 0));

                case BoxPosition.MinZ:
                    return bbox.Transform.OfPoint(center + new XYZ(0, 0, -extents.Z));

                case BoxPosition.MaxZ:
                    return bbox.Transform.OfPoint(center + new XYZ(0, 0, extents.Z));


                case BoxPosition.MinX_MinY_MinZ:
                    return bbox.Transform.OfPoint(center + new XYZ(-extents.X, -extents.Y, -extents.Z));

                case BoxPosition.MaxX_MinY_MinZ:
                    return bbox.Transform.OfPoint(center + new XYZ(extents.X, -extents.Y, -extents.Z));

                case BoxPosition.MinX_MaxY_MinZ:
                    return bbox.Transform.OfPoint(center + new XYZ(-extents.X, extents.Y, -extents.Z));

                case BoxPosition.MaxX_MaxY_MinZ:
                    return bbox.Transform.OfPoint(center + new XYZ(extents.X, extents.Y, -extents.Z));


                case BoxPosition.MinX_MinY_MaxZ:
                    return bbox.Transform.OfPoint(center + new XYZ(-extents.X, -extents.Y, extents.Z));

                case BoxPosition.MaxX_MinY_MaxZ:
                    return bbox.Transform.OfPoint(center + new XYZ(extents.X, -extents.Y, extents.Z));

                case BoxPosition.MinX_MaxY_MaxZ:
                    return bbox.Transform.OfPoint(center + new XYZ(-extents.X, extents.Y, extents.Z));

                case BoxPosition.MaxX_MaxY_MaxZ:
                    return bbox.Transform.OfPoint(center + new XYZ(extents.X, extents.Y, extents.Z));

                // Any BoxPosition value not listed above throws.
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(position));
            }
        }
        #endregion GetPointOnFace

        #region CornerPoints
        public static Dictionary<BoxPosition, XYZ> CornerPoints(this BoundingBoxXYZ box)
        {
            return BoundingBoxXyzUtils.GetCornerPoints(box);
        }
        #endregion // CornerPoints

        #region Center
        public static XYZ Center(this BoundingBoxXYZ bbox)
        {
            return BoundingBoxXyzUtils.GetCenter(bbox);
        }
        #endregion // Center

        #region Contains
        public static bool Contains(this BoundingBoxXYZ bbox, XYZ point)
        {
            // The point is brought into the box's local space because Min and Max are stored
            // there.
            var bboxPoint = bbox.Transform.Inverse.OfPoint(point);
            // Both tests are strict, so a comparison result of zero against Min or Max counts as
            // outside.
            return bboxPoint.PointCompareTo(bbox.Min) > 0 &&
                   bboxPoint.PointCompareTo(bbox.Max) < 0;
        }
        #endregion

        #region IsEmpty
        public static bool IsEmpty(BoundingBoxXYZ bbox)
        {
            // Only a box whose Min and Max both have zero length counts as empty; a zero-size box
            // anywhere else does not.
            return (bbox.Min.IsZeroLength() && bbox.Max.IsZeroLength());
        }
        #endregion

        #region Expand
        public static void Expand(this BoundingBoxXYZ bbox, double factor)
        {
            // The center is taken before either corner is reassigned, so Max is scaled about the
            // same center as Min. Factor 2 on Min (0,0,0) and Max (4,2,6) gives Min (-2,-1,-3) and
            // Max (6,3,9); factor 1 changes nothing, and a negative factor swaps the corners.
            XYZ center = (bbox.Min + bbox.Max) / 2;
            bbox.Min = center + (bbox.Min - center) * factor;
            bbox.Max = center + (bbox.Max - center) * factor;
        }

        /// <summary>
        /// Min and Max grow per axis so that each point fits; an empty array leaves the box as it
        /// was.
        /// </summary>
        public static void ExpandToContain(BoundingBoxXYZ bbox, params XYZ[] points)
        {
            foreach (XYZ point in points)
            {
                // Points arrive in model space and must be mapped into the box's local space
                // before they are compared with Min and Max.
                var bboxPoint = bbox.Transform.Inverse.OfPoint(point);
                bbox.Min = new XYZ(System.Math.Min(bbox.Min.X, bboxPoint.X), System.Math.Min(bbox.Min.Y, bboxPoint.Y), System.Math.Min(bbox.Min.Z, bboxPoint.Z));
                bbox.Max = new XYZ(System.Math.Max(bbox.Max.X, bboxPoint.X), System.Math.Max(bbox.Max.Y, bboxPoint.Y), System.Math.Max(bbox.Max.Z, bboxPoint.Z));
            }
        }

        public static void ExpandToContain(BoundingBoxXYZ bbox, BoundingBoxXYZ other)
        {
            // The other box's corner points become the list of points to include.
            var points = other.CornerPoints().Values;
            bbox.ExpandToContain(points.ToArray());
        }
        #endregion Expand

        #region ToOutline
        public static Outline ToOutline(BoundingBoxXYZ bbox)
        {
            return BoundingBoxXyzUtils.ToOutline(bbox);
        }
        #endregion ToOutline

        #region ToSolid
        public static Solid ToSolid(BoundingBoxXYZ bbox)
        {
            // The solid is built from the local Min and Max, then moved by bbox.Transform so it
            // sits where the box does in the model.
            Solid solid = CreationUtil.CreateBox(bbox.Min, bbox.Max);
            return SolidUtils.CreateTransformed(solid, bbox.Transform);
        }
        #endregion ToSolid

        #region Intersects
        public static bool? Intersects(this BoundingBoxXYZ bbox, BoundingBoxXYZ other)
        {
            // Constants.CollisionTolerance is passed as the tolerance, and the nullable result
            // comes straight from BoundingBoxXyzUtils.Intersects.
            return BoundingBoxXyzUtils.Intersects(bbox, other, Constants.CollisionTolerance);
        }

        #endregion Intersects

        #region MinLength
        public static double MinLength(this BoundingBoxXYZ bb)
        {
            var size = BoundingBoxXyzUtils.GetSize(bb);
            // The result is the smallest of the three sizes; a size of (4,2,6) gives 2.
            return System.Math.Min(size.X, System.Math.Min(size.Y, size.Z));
        }
        #endregion MinLength

        #region Clone
        public static BoundingBoxXYZ Clone(BoundingBoxXYZ bbox)
        {
            return BoundingBoxXyzUtils.Clone(bbox);
        }
        #endregion Clone
    }
}
