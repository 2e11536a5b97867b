/*
 * Geometry helpers for Revit BoundingBoxXYZ objects that read points, sizes and corners, edit Min
 * and Max in place, and convert a box to an Outline, Solid or copy. Min and Max are treated as
 * coordinates in the box's own frame. Methods returning model-space points pass them through
 * box.Transform, and the containment and expansion methods map incoming points back with
 * Transform.Inverse. GetExtents feeds GetPoint and Intersects, and GetCornerPoints supplies the
 * eight transformed corners used by ExpandToContain and ToOutline. Intersects runs a
 * separating-axis test on two oriented boxes and returns true, false or null.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;

using Autodesk.Revit.DB;

using Common;
using Common.Collections;



namespace RevitCommon
{
    /// <summary>
    /// BoundingBoxXYZ扩展方法。
    /// </summary>
    public static class BoundingBoxXyzUtils
    {
        /// <summary>
        /// 获取边框中心点。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetCenter(BoundingBoxXYZ box)
        {
            return GetPoint(box, BoxPosition.Center);
        }

        /// <summary>
        /// 获取表示边框尺寸的XYZ对象，它的X/Y/Z将包含边框最大X/Y/Z与最小X/Y/Z的差值。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetSize(BoundingBoxXYZ box)
        {
            // Abs makes each component positive, so a box whose Min lies above Max on an axis
            // still reports a positive size. No transform is applied, so the size is measured in
            // the box's own frame.
            return XyzExtensions.Abs(box.Max - box.Min);
        }

        /// <summary>
        /// 设置边框尺寸。它将调整<see cref="BoundingBoxXYZ.Min"/>和<see cref="BoundingBoxXYZ.Max"/>的XYZ对象，
        /// 使边框尺寸符合<paramref name="size"/>的值。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetSize(BoundingBoxXYZ box, XYZ size)
        {
            box.AssertNotNull("box");
            size.AssertNotNull("size");

            // The center stays fixed and the box is regrown symmetrically around it. For example,
            // Min (0,0,0), Max (4,2,2) and size (2,2,2) give center (2,1,1), half-size (1,1,1),
            // Min (1,0,0) and Max (3,2,2). A negative size component leaves Min above Max on that
            // axis.
            XYZ center = (box.Min + box.Max) / 2;
            XYZ di = size / 2;
            box.Min = center - di;
            box.Max = center + di;
        }

        /// <summary>
        /// 获得边框尺寸的绝对值。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetExtents(BoundingBoxXYZ box)
        {
            box.AssertNotNull("box");
            // Half of the per-axis size, in the box's own frame; for example, Min (0,0,0) and Max
            // (4,2,6) give (2,1,3).
            return XyzExtensions.Abs((box.Max - box.Min) / 2);
        }

        /// <summary>
        /// 获取边框上的指定位置的XYZ对象。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetPoint(
            BoundingBoxXYZ box,
            BoxPosition position)
        {
            // Center and extents stay in box-local coordinates. Each case offsets the center by
            // plus or minus the half-size on the named axes and only then maps the result through
            // Transform, so rotated boxes yield rotated points. For example, with Min (0,0,0), Max
            // (4,2,6) and an identity transform, the center is (2,1,3), MaxX gives (4,1,3) and
            // MinX_MinY_MinZ gives (0,0,0).
            XYZ center = (box.Min + box.Max) / 2;
            XYZ extent = GetExtents(box);
            switch (position)
            {
                case BoxPosition.Center:
                    return box.Transform.OfPoint(center);
                case BoxPosition.MinX:
                    return box.Transform.OfPoint(
                        center + new XYZ(-extent.X, 0, 0));
                case BoxPosition.MaxX:
                    return box.Transform.OfPoint(
                        center + new XYZ(extent.X, 0, 0));
                case BoxPosition.MinY:
                    return box.Transform.OfPoint(
                        center + new XYZ(0, -extent.Y, 0));
                case BoxPosition.MaxY:
                    return box.Transform.OfPoint(
                        center + new XYZ(0, extent.Y, 0));
                case BoxPosition.MinZ:
                    return box.Transform.OfPoint(
                        center + new XYZ(0, 0, -extent.Z));
                case BoxPosition.MaxZ:
                    return box.Transform.OfPoint(
                        center + new XYZ(0, 0, extent.Z));
                case BoxPosition.MinX_MinY_MinZ:
                    return box.Transform.OfPoint(
                        center + new XYZ(-extent.X, -extent.Y, -extent.Z));
                case BoxPosition.MaxX_MinY_MinZ:
                    return box.Transform.OfPoint(
                        center + new XYZ(extent.X, -extent.Y, -extent.Z));
                case BoxPosition.MinX_MaxY_MinZ:
                    return box.Transform.OfPoint(
                        center + new XYZ(-extent.X, extent.Y, -extent.Z));
                case BoxPosition.MaxX_MaxY_MinZ:
                    return box.Transform.OfPoint(
                        center + new XYZ(extent.X, extent.Y, -extent.Z));
                case BoxPosition.MinX_MinY_MaxZ:
                    return box.Transform.OfPoint(
                        center + new XYZ(-extent.X, -extent.Y, extent.Z));
                case BoxPosition.MaxX_MinY_MaxZ:
                    return box.Transform.OfPoint(
                        center + new XYZ(extent.X, -extent.Y, extent.Z));
                case BoxPosition.MinX_MaxY_MaxZ:
                    return box.Transform.OfPoint(
                        center + new XYZ(-extent.X, extent.Y, extent.Z));
                case BoxPosition.MaxX_MaxY_MaxZ:
                    return box.Transform.OfPoint(
                        center + new XYZ(extent.X, extent.Y, extent.Z));
                default:
                    // Any BoxPosition value not listed above, including undefined enum values, is
                    // rejected.
                    throw new ArgumentOutOfRangeException("position");
            }
        }

        /// <summary>
        /// 测试点是否包含在BoundingBoxXYZ的内部。注意，包含在边界上也有可能返回<see langword="false"/>。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Contains(BoundingBoxXYZ box, XYZ point)
        {
            box.AssertNotNull("box");
            point.AssertNotNull("point");

            // The point is brought into the box's own frame so it can be compared with Min and Max
            // directly. The strict > 0 and < 0 tests with Constants.Epsilon are why a point lying
            // on a face can return false.
            XYZ p = box.Transform.Inverse.OfPoint(point);
            return p.PointCompareTo(box.Min, Constants.Epsilon) > 0
                && p.PointCompareTo(box.Max, Constants.Epsilon) < 0;
        }

        /// <summary>
        /// 表示BoundingBoxXYZ是否是空对象（即<see cref="BoundingBoxXYZ.Min"/>和<see cref="BoundingBoxXYZ.Max"/>为零）。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsEmpty(BoundingBoxXYZ box)
        {
            box.AssertNotNull("box");
            // Only a box with both corners at the origin counts as empty; a zero-size box anywhere
            // else does not.
            return box.Min.IsZeroLength() && box.Max.IsZeroLength();
        }

        /// <summary>
        /// 原地缩放BoundingBoxXYZ。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Scale(BoundingBoxXYZ box, double factor)
        {
            box.AssertNotNull("box");

            // Each corner's offset from the center is multiplied by factor, so the center stays
            // put. For example, Min (0,0,0) and Max (4,4,4) with factor 0.5 give Min (1,1,1) and
            // Max (3,3,3). A factor of 0 collapses the box to its center, and a negative factor
            // leaves Min above Max.
            XYZ center = (box.Min + box.Max) / 2;
            box.Min = center + (box.Min - center) * factor;
            box.Max = center + (box.Max - center) * factor;
        }

        /// <summary>
        /// 扩展BoundingBoxXYZ以包含指定的坐标点。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ExpandToContain(
            BoundingBoxXYZ box,
            params XYZ[] points)
        {
            box.AssertNotNull("box");

            // Each point is converted into the box's own frame before Min and Max are widened per
            // axis. The box therefore keeps its Transform and only its local extents grow; an
            // empty array leaves it unchanged.
            foreach (XYZ point in points)
            {
                XYZ localPt = box.Transform.Inverse.OfPoint(point);
                box.Min = new XYZ(Math.Min(box.Min.X, localPt.X),
                    Math.Min(box.Min.Y, localPt.Y),
                    Math.Min(box.Min.Z, localPt.Z));
                box.Max = new XYZ(Math.Max(box.Max.X, localPt.X),
                    Math.Max(box.Max.Y, localPt.Y),
                    Math.Max(box.Max.Z, localPt.Z));
            }
        }

        /// <summary>
        /// 扩展BoundingBoxXYZ以包含另一个BoundingBoxXYZ。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ExpandToContain(
            BoundingBoxXYZ box,
            BoundingBoxXYZ other)
        {
            box.AssertNotNull("box");
            other.AssertNotNull("other");

            // The corners come back in model space with other's Transform applied, and the point
            // overload maps them into this box's frame. When the two transforms differ, the grown
            // box must enclose rotated corners and can end up larger than other.
            var pts = GetCornerPoints(other).Values;
            ExpandToContain(box, pts.ToArray());
        }

        /// <summary>
        /// 转换为Outline对象。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Outline ToOutline(BoundingBoxXYZ box)
        {
            box.AssertNotNull("box");

            // The corners already include Transform, so the resulting Outline is aligned with the
            // world axes and encloses the box as placed in the model.
            var pts = GetCornerPoints(box).Values;
            // For each world axis, a pair of corners is picked by comparing them along that axis.
            // The First picks supply the Outline's minimum X, Y and Z, and the Second picks its
            // maximum.
            var xMostPoints = pts.MinMaxBy(PointDirectionComparer.Create(XYZ.BasisX));
            var yMostPoints = pts.MinMaxBy(PointDirectionComparer.Create(XYZ.BasisY));
            var zMostPoints = pts.MinMaxBy(PointDirectionComparer.Create(XYZ.BasisZ));
            return new Outline(
                new XYZ(xMostPoints.First.X, yMostPoints.First.Y, zMostPoints.First.Z),
                new XYZ(xMostPoints.Second.X, yMostPoints.Second.Y, zMostPoints.Second.Z));
        }

        /// <summary>
        /// 更加安全地获取BoundingBoxXYZ表示的Solid，将考虑<see cref="BoundingBoxXYZ.Transform"/>的影响。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Solid ToSolid(BoundingBoxXYZ box)
        {
            box.AssertNotNull("box");

            // The solid is built from Min and Max in local coordinates and then moved by
            // Transform, so a rotated or translated box produces a solid at its placed position.
            var solid0 = CreationUtils.CreateBox(box.Min, box.Max);
            return SolidUtils.CreateTransformed(solid0,
                box.Transform);
        }

        /// <summary>
        /// 获取BoundingBoxXYZ各个定点位置的XYZ对象（应用了<see cref="BoundingBoxXYZ.Transform"/>）。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Collections.Generic.Dictionary<BoxPosition, XYZ> GetCornerPoints(BoundingBoxXYZ box)
        {
            // Corners are built from the center plus or minus the absolute half-size, so each Min
            // key holds the smaller local coordinate even when Min exceeds Max on that axis.
            var center = (box.Min + box.Max) / 2;
            var extents = ((box.Max - box.Min) / 2).Abs();
            var tf = box.Transform;
            var points = new System.Collections.Generic.Dictionary<BoxPosition, XYZ>
            {
                { BoxPosition.MinX_MinY_MinZ, tf.OfPoint(center + new XYZ(-extents.X, -extents.Y, -extents.Z)) },
                { BoxPosition.MinX_MinY_MaxZ, tf.OfPoint(center + new XYZ(-extents.X, -extents.Y, extents.Z)) },
                { BoxPosition.MinX_MaxY_MinZ, tf.OfPoint(center + new XYZ(-extents.X, extents.Y, -extents.Z)) },
                { BoxPosition.MinX_MaxY_MaxZ, tf.OfPoint(center + new XYZ(-extents.X, extents.Y, extents.Z)) },
                { BoxPosition.MaxX_MinY_MinZ, tf.OfPoint(center + new XYZ(extents.X, -extents.Y, -extents.Z)) },
                { BoxPosition.MaxX_MinY_MaxZ, tf.OfPoint(center + new XYZ(extents.X, -extents.Y, extents.Z)) },
                { BoxPosition.MaxX_MaxY_MinZ, tf.OfPoint(center + new XYZ(extents.X, extents.Y, -extents.Z)) },
                { BoxPosition.MaxX_MaxY_MaxZ, tf.OfPoint(center + new XYZ(extents.X, extents.Y, extents.Z)) },
            };
            return points;
        }

        /// <summary>
        /// 测试BoundingBoxXYZ表示的长方形是否相交。
        /// </summary>
        /// <remarks>
        /// 这个方法来自 http://www.gamedev.net/topic/374344-3dobb-boxbox-collision-test/。
        /// </remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool? Intersects(
            BoundingBoxXYZ box,
            BoundingBoxXYZ other,
            double tolerance)
        {
            box.AssertNotNull("box");
            other.AssertNotNull("other");

            // t is the vector between the two centers. Each test below compares its length along a
            // candidate axis with the sum of both boxes' projected half-sizes.
            XYZ t = other.GetCenter() - box.GetCenter();
            XYZ[] cols1 = new XYZ[] { box.Transform.BasisX, box.Transform.BasisY, box.Transform.BasisZ };
            XYZ[] cols2 = new XYZ[] { other.Transform.BasisX, other.Transform.BasisY, other.Transform.BasisZ };

            double[,] R = new double[3, 3];
            double[,] AR = new double[3, 3];
            bool br = false;
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    // R[i, j] is the cosine between box's axis i and other's axis j; AR holds its
                    // absolute value for computing projection radii.
                    R[i, j] = cols1[i].DotProduct(cols2[j]);
                    AR[i, j] = Math.Abs(R[i, j]);
                    // If any pair of axes is perpendicular within Constants.Epsilon, br is set and
                    // the nine cross-product tests are skipped, leaving the result to the six
                    // face-axis tests.
                    if (AR[i, j].IsAlmostZero(Constants.Epsilon))
                    {
                        br = true;
                        //right angle edges
                    }
                }
            }

            // st is the center offset expressed in box's local axes, so later tests can reuse R
            // instead of recomputing dot products.
            XYZ st = new XYZ(t.DotProduct(cols1[0]), t.DotProduct(cols1[1]), t.DotProduct(cols1[2]));
            XYZ da = GetExtents(box);
            XYZ ea = GetExtents(other);

            double ra, rb, tMag, sum;
            bool touching = false;
            for (int i = 0; i < 3; i++)
            {
                ra = da[i];
                // On box's axis i, box's radius is its half-size there, and other's radius sums
                // its half-sizes weighted by how far each of its axes lies along that axis. For
                // example, two unrotated boxes with half-sizes (1,1,1) and centers 2 apart along X
                // give tMag 2 and sum 2, so they are marked touching; at 3 apart, tMag exceeds the
                // sum and false is returned.
                rb = ea[0] * AR[i, 0] + ea[1] * AR[i, 1] + ea[2] * AR[i, 2];
                tMag = Math.Abs(st[i]);
                sum = ra + rb;
                // A gap within the tolerance of the touching distance marks the boxes as touching;
                // null is returned only if no other axis separates them.
                if (tMag.AlmostEquals(sum, tolerance))
                {
                    touching = true;
                }
                else if (tMag > sum)
                {
                    // One separating axis is enough to prove the boxes are apart, so no further
                    // axes are tested.
                    return false;
                }
            }

            for (int i = 0; i < 3; i++)
            {
                // On other's axis i the roles swap: box's radius is weighted by a column of AR,
                // and the offset is projected through R onto other's axis.
                ra = da[0] * AR[0, i] + da[1] * AR[1, i] + da[2] * AR[2, i];
                rb = ea[i];
                tMag = Math.Abs(st[0] * R[0, i] + st[1] * R[1, i] + st[2] * R[2, i]);
                sum = ra + rb;
                if (tMag.AlmostEquals(sum, tolerance))
                {
                    touching = true;
                }
                else if (tMag > sum)
                {
                    return false;
                }
            }
            if (br)
            {
                // In the unrotated example above, the shared perpendicular axes set br, so boxes 2
                // apart return null here without running the cross-product tests.
                return touching ? (bool?)null : true;
            }

            // 9 cross products        
            //1
            ra = da[1] * AR[2, 0] + da[2] * AR[1, 0];
            // Test k uses the cross product of box axis (k-1)/3 and other axis (k-1)%3. ra and rb
            // are both boxes' projection radii on that axis, built from the AR entries pairing the
            // remaining axes.
            rb = ea[1] * AR[0, 2] + ea[2] * AR[0, 1];
            // tMag is |t · (A × B)| rewritten through st and R, so no cross product is formed
            // explicitly.
            tMag = Math.Abs(st[2] * R[1, 0] - st[1] * R[2, 0]);
            sum = ra + rb;
            if (tMag.AlmostEquals(sum, tolerance))
            {
                touching = true;
            }
            else if (tMag > sum)
            {
                return false;
            }

            //2
            ra = da[1] * AR[2, 1] + da[2] * AR[1, 1];
            rb = ea[0] * AR[0, 2] + ea[2] * AR[0, 0];
            tMag = Math.Abs(st[2] * R[1, 1] - st[1] * R[2, 1]);
            sum = ra + rb;
            if (tMag.AlmostEquals(sum, tolerance))
            {
                touching = true;
            }
            else if (tMag > sum)
            {
                return false;
            }
            //3
            ra = da[1] * AR[2, 2] + da[2] * AR[1, 2];
            rb = ea[0] * AR[0, 1] + ea[1] * AR[0, 0];
            tMag = Math.Abs(st[2] * R[1, 2] - st[1] * R[2, 2]);
            sum = ra + rb;
            if (tMag.AlmostEquals(sum, tolerance))
            {
                touching = true;
            }
            else if (tMag > sum)
            {
                return false;
            }
            //4
            ra = da[0] * AR[2, 0] + da[2] * AR[0, 0];
            rb = ea[1] * AR[1, 2] + ea[2] * AR[1, 1];
            tMag = Math.Abs(st[0] * R[2, 0] - st[2] * R[0, 0]);
            sum = ra + rb;
            if (tMag.AlmostEquals(sum, tolerance))
            {
                touching = true;
            }
            else if (tMag > sum)
            {
                return false;
            }

            //5
            ra = da[0] * AR[2, 1] + da[2] * AR[0, 1];
            rb = ea[0] * AR[1, 2] + ea[2] * AR[1, 0];
            tMag = Math.Abs(st[0] * R[2, 1] - st[2] * R[0, 1]);
            sum = ra + rb;
            if (tMag.AlmostEquals(sum, tolerance))
            {
                touching = true;
            }
            else if (tMag > sum)
            {
                return false;
            }

            //6
            ra = da[0] * AR[2, 2] + da[2] * AR[0, 2];
            rb = ea[0] * AR[1, 1] + ea[1] * AR[1, 0];
            tMag = Math.Abs(st[0] * R[2, 2] - st[2] * R[0, 2]);
            sum = ra + rb;
            if (tMag.AlmostEquals(sum, tolerance))
            {
                touching = true;
            }
            else if (tMag > sum)
            {
                return false;
            }

            //7
            ra = da[0] * AR[1, 0] + da[1] * AR[0, 0];
            rb = ea[1] * AR[2, 2] + ea[2] * AR[2, 1];
            tMag = Math.Abs(st[1] * R[0, 0] - st[0] * R[1, 0]);
            sum = ra + rb;
            if (tMag.AlmostEquals(sum, tolerance))
            {
                touching = true;
            }
            else if (tMag > sum)
            {
                return false;
            }

            //8
            ra = da[0] * AR[1, 1] + da[1] * AR[0, 1];
            rb = ea[0] * AR[2, 2] + ea[2] * AR[2, 0];
            tMag = Math.Abs(st[1] * R[0, 1] - st[0] * R[1, 1]);
            sum = ra + rb;
            if (tMag.AlmostEquals(sum, tolerance))
            {
                touching = true;
            }
            else if (tMag > sum)
            {
                return false;
            }

            //9
            ra = da[0] * AR[1, 2] + da[1] * AR[0, 2];
            // Test 9 pairs box's third axis with other's third axis. Passing it means none of the
            // fifteen axes separated the boxes, so the result is null if any test fell within
            // tolerance and true otherwise.
            rb = ea[0] * AR[2, 1] + ea[1] * AR[2, 0];
            tMag = Math.Abs(st[1] * R[0, 2] - st[0] * R[1, 2]);
            sum = ra + rb;
            if (tMag.AlmostEquals(sum, tolerance))
            {
                touching = true;
            }
            else if (tMag > sum)
            {
                return false;
            }

            // no separating axis found, 
            // the two boxes overlap 
            return touching ? (bool?)null : true;
        }

        /// <summary>
        /// 复制BoundingBoxXYZ。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BoundingBoxXYZ Clone(BoundingBoxXYZ box)
        {
            box.AssertNotNull("box");
            // Only Min, Max and Transform are set on the new object. SetSize, Scale and
            // ExpandToContain can then be run on the copy without reassigning the source box's
            // properties.
            return new BoundingBoxXYZ()
            {
                Min = box.Min,
                Max = box.Max,
                Transform = box.Transform,
            };
        }
    }
}
