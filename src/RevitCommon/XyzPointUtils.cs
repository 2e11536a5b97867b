/*
 * Static helpers for Revit UV and XYZ points: cloning, tolerance-based equality and ordering,
 * projection onto lines and planes, averaging, finding the extreme points of a set along a
 * direction, and extending points along the line through two points. No state is shared. Most
 * methods validate their arguments with assertion helpers before doing any geometry.
 * ProjectToUnboundLine underlies ProjectToBoundLine, DistanceOnVector and ShortestVectorToLine,
 * and PointProjectOnPlane underlies ShortestVectorToPlane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Common;
using Wintellect.PowerCollections;

namespace RevitCommon
{
    /// <summary>
    /// 点操作工具
    /// </summary>
    public static class XyzPointUtils
    {
        /// <summary>
        /// 克隆一个和给定点完全一样的点。
        /// </summary>
        public static UV Clone(UV point)
        {
            point.AssertNotNull(nameof(point));

            // A new UV is built from the two components, so the caller gets a distinct object with
            // equal coordinates.
            return new UV(point.U, point.V);
        }

        /// <summary>
        /// 克隆一个和给定点完全一样的点。
        /// </summary>
        public static XYZ Clone(XYZ point)
        {
            point.AssertNotNull(nameof(point));

            return new XYZ(point.X, point.Y, point.Z);
        }

        /// <summary>
        /// 两点是否相同
        /// </summary>
        public static bool EqualsTo(UV point, UV other)
        {
            point.AssertNotNull(nameof(point));
            other.AssertNotNull(nameof(other));

            // Each component is tested on its own against Constants.Epsilon, which makes this a
            // per-axis box test. AlmostEqual below tests straight-line distance instead. Two
            // points off by just under epsilon on both U and V count as equal here, although they
            // are up to about 1.41 epsilon apart.
            return point.U.AlmostEquals(other.U, Constants.Epsilon) && point.V.AlmostEquals(other.V, Constants.Epsilon);
        }

        /// <summary>
        /// 两点是否几乎相同
        /// </summary>
        public static bool AlmostEqual(this XYZ xyz1, XYZ xyz2, double distTolerance)
        {
            xyz1.AssertNotNull(nameof(xyz1));
            xyz2.AssertNotNull(nameof(xyz2));

            // The tolerance acts as a radius: any xyz2 within distTolerance of xyz1 in 3D space
            // counts as the same point.
            return DoubleUtils.IsAlmostZero(xyz1.DistanceTo(xyz2), distTolerance);
        }

        /// <summary>
        /// 将一个点映射到一个不平行的平面上
        /// </summary>
        /// <param name="point">需要被映射的点</param>
        /// <param name="plane">平面</param>
        /// <param name="rayDir">映射方向（按此方向射线和平面相交，射线的交点即为结果）</param>
        /// <returns>
        /// 如果需要映射的点在平面上，直接忽略映射方向，返回当前点；
        /// 如果映射方向和平面平行，返回 null；
        /// 否则返回映射后的点。
        /// </returns>
        public static XYZ PointMapToPlane(XYZ point, Plane plane, XYZ rayDir)
        {
            point.AssertNotNull(nameof(point));
            plane.AssertNotNull(nameof(plane));

            // A point already on the plane, within 1e-6, is returned as the same instance, and
            // rayDir is not checked yet. A null or zero rayDir is therefore accepted in that case.
            if (plane.Contains(point, 1e-6))
            {
                return point;
            }

            rayDir.AssertNotZeroVector(nameof(rayDir));

            // A ray parallel to the plane has no single intersection, so null is returned instead
            // of calling Intersect.
            if (XyzVectorUtils.IsParallel(rayDir, plane, Constants.AngleTolerance))
            {
                return null;
            }

            // The line is unbounded in both directions, so the intersection may lie behind the
            // point, opposite to rayDir.
            var rayLine = Line.CreateUnbound(point, rayDir);
            return plane.Intersect(rayLine, Constants.AngleTolerance);
        }

        /// <summary>
        /// 将两个点按“坐标系”的规则依次比较：先比较 X ，再比较 Y ，最后是 Z
        /// </summary>
        public static int PointCompareTo(XYZ point1, XYZ point2, double tolerance)
        {
            point1.AssertNotNull(nameof(point1));
            point2.AssertNotNull(nameof(point2));

            // The comparison is lexicographic: Y is consulted only when the X values compare as 0
            // within tolerance, and Z only when Y does too. For example, (1, 5, 0) and (1.0000001,
            // 2, 0) with tolerance 1e-3 are decided by Y.
            int xComparison = Common.DoubleExtensions.Compare(point1.X, point2.X, tolerance);
            if (xComparison != 0)
            {
                return xComparison;
            }

            int yComparison = Common.DoubleExtensions.Compare(point1.Y, point2.Y, tolerance);
            if (yComparison != 0)
            {
                return yComparison;
            }

            return Common.DoubleExtensions.Compare(point1.Z, point2.Z, tolerance);
        }

        /// <summary>
        /// 按给定方向比较两个点的先后顺序
        /// </summary>
        public static int PointCompareTo(XYZ point1, XYZ point2, XYZ direction)
        {
            point1.AssertNotNull(nameof(point1));
            point2.AssertNotNull(nameof(point2));
            direction.AssertNotZeroVector(nameof(direction));

            var point1To2 = point2 - point1;
            // The result comes from the sign of the projection of point1→point2 onto direction,
            // and it is negated so that a point1 lying earlier along direction gives a negative
            // result. With direction (1,0,0), point1 (0,0,0) and point2 (3,0,0), the dot product
            // is 3, so the result is negative. Points separated only perpendicular to direction
            // compare as 0.
            return -DoubleUtils.Compare(point1To2.DotProduct(direction), 0, Constants.Epsilon);
        }

        /// <summary>
        /// 计算点在无界直线上的投影
        /// </summary>
        /// <param name="point">需要被投影的点</param>
        /// <param name="line">直线，按无界直线处理</param>
        public static XYZ ProjectToUnboundLine(XYZ point, Line line)
        {
            // The line is made unbounded so that Project returns the foot of the perpendicular
            // even beyond the segment's ends, rather than a point clamped to an endpoint.
            var unboundLine = LineUtils.GetUnbound(line);
            var result = unboundLine.Project(point);
            return result.XYZPoint;
        }

        /// <summary>
        /// 计算点在有界直线上的投影；如果投影点直接超出了有界直线范围，则返回 null 。
        /// </summary>
        /// <param name="point">需要被投影的点</param>
        /// <param name="line">有界直线</param>
        /// <param name="tolerance">
        /// (距离上的)计算精度，该参数主要用来判断点是否在直线范围内，如果点到直线端点的距离小于该值，则认为该点在直线的端点上。
        /// </param>
        public static XYZ ProjectToBoundLine(XYZ point, Line line, double tolerance)
        {
            point.AssertNotNull(nameof(point));
            line.AssertBound(nameof(line));

            var projection = ProjectToUnboundLine(point, line);
            // The foot is first found on the infinite line. If it falls outside the segment by
            // more than tolerance, the point has no projection onto the bounded line and null
            // results.
            if (!CurveUtils.Contains(line, projection, tolerance))
            {
                return null;
            }

            return projection;
        }

        /// <summary>
        /// 点在平面的投影
        /// </summary>
        /// <param name="point">点</param>
        /// <param name="origin">平面原点</param>
        /// <param name="normal">平面法向量</param>
        public static XYZ PointProjectOnPlane(XYZ point, XYZ origin, XYZ normal)
        {
            point.AssertNotNull(nameof(point));
            origin.AssertNotNull(nameof(origin));
            normal.AssertNotNull(nameof(normal));

            var vector = point - origin;
            // dis is the signed distance from the plane only when normal has unit length, and the
            // result lies on the plane only then. With origin (0,0,0), normal (0,0,1) and point
            // (2,3,5), dis is 5 and the result is (2,3,0).
            var dis = vector.DotProduct(normal);

            return point - normal * dis;
        }

        /// <summary>
        /// 点在平面的投影
        /// </summary>
        public static XYZ PointProjectOnPlane(XYZ point, Plane plane)
        {
            point.AssertNotNull(nameof(point));
            plane.AssertNotNull(nameof(plane));

            return PointProjectOnPlane(point, plane.Origin, plane.Normal);
        }

        /// <summary>
        /// 求点到点在给定矢量上的距离
        /// </summary>
        public static double DistanceOnVector(XYZ point1, XYZ point2, XYZ vector)
        {
            point1.AssertNotNull(nameof(point1));
            point2.AssertNotNull(nameof(point2));
            vector.AssertNotZeroVector(nameof(vector));

            // 构造是直线起点和方向矢量
            var line = Line.CreateUnbound(point1, vector);

            // 点投影到直线上
            var projectionResult = ProjectToUnboundLine(point2, line);

            // 计算两点之间的距离即为结果
            return point1.DistanceTo(projectionResult);
        }

        /// <summary>
        /// 计算给定点 <paramref name="pnt"/> 投影到给定直线 <paramref name="line"/> 的最短向量。
        /// </summary>
        public static XYZ ShortestVectorToLine(XYZ pnt, Line line)
        {
            var ptOnLine = ProjectToUnboundLine(pnt, line);
            // The vector points from pnt to its foot on the infinite line. Its length is the
            // perpendicular distance, and it is the zero vector when pnt lies on the line. The
            // bounds of line are ignored.
            return ptOnLine - pnt;
        }

        /// <summary>
        /// 计算给定点<paramref name="pnt"/>投影到给定平面<paramref name="pln"/>的最短向量。
        /// </summary>
        public static XYZ ShortestVectorToPlane(XYZ pnt, Plane pln)
        {
            var ptOnPln = PointProjectOnPlane(pnt, pln);
            // The vector points from pnt to its foot on the plane, so its length is the distance
            // to the plane.
            return ptOnPln - pnt;
        }

        /// <summary>
        /// 计算一系列点的近似中心点
        /// </summary>
        /// <exception cref="ArgumentNullException">要求点不能是空对象</exception>
        /// <exception cref="ArgumentException">要求所有被包含的点对象都不能是空对象</exception>
        public static XYZ AverageCenter(IEnumerable<XYZ> points)
        {
            points.AssertNotNull(nameof(points));
            // points is enumerated here and again in the loop below, so a lazy sequence is
            // evaluated twice.
            if (!points.All(p => p != null))
            {
                throw ExceptionHelper.CollectionItemNull(nameof(points));
            }

            XYZ center = null;
            int count = 0;

            foreach (var point in points)
            {
                count++;
                if (center == null)
                {
                    center = point;
                }
                else
                {
                    // Points are summed here and divided by the count at the end, so every point
                    // has equal weight.
                    center = center + point;
                }
            }

            // The first point seeds the sum, and an empty sequence yields null rather than an
            // exception. For (0,0,0), (2,0,0) and (4,2,0), the sum is (6,2,0) and the result is
            // (2, 0.667, 0).
            return center == null ? null : center / count;
        }

        /// <summary>
        /// 按照给定的方向求出给定点集中两个距离最近和最远的点
        /// </summary>
        /// <param name="points">给定点集</param>
        /// <param name="dir">
        /// 给定方向。在给定方向的远近是按匹配度（点乘大小）计算的，越匹配的点距离越近。
        /// 由于点集本身是无向的，所以 <paramref name="dir"/> 的方向不会影响计算结果。
        /// </param>
        /// <returns>点集中的两个点，第一项为离 <paramref name="dir"/> 方向最近的点，第二项为最远的点</returns>
        /// <exception cref="ArgumentNullException">点集或点不能为空</exception>
        /// <exception cref="ArgumentException"><paramref name="dir"/> 不能为空或零矢量</exception>
        public static Pair<XYZ, XYZ> ClosestFarthestPoints(IEnumerable<XYZ> points, XYZ dir)
        {
            points.AssertNotNull(nameof(points));
            dir.AssertNotZeroVector(nameof(dir));

            XYZ closestPoint = null;
            XYZ farthestPoint = null;

            foreach (var point in points)
            {
                if (point == null)
                {
                    // Null items are skipped here, unlike in AverageCenter. The first non-null
                    // point seeds both results, so a single point is returned as both closest and
                    // farthest.
                    continue;
                }

                if (closestPoint == null || farthestPoint == null)
                {
                    closestPoint = farthestPoint = point;
                    continue;
                }

                // 当前点到离方向最近点的向量
                var curToClosest = point - closestPoint;

                // 如果当前点到离方向最近点的向量和方向夹角小于 90° ，
                // 则点乘结果会大于 0 ，表明当前点投影在移动方向上，
                // 即当前点离给定方向比较远，不是最近；反之则是最近点。
                if (curToClosest.DotProduct(dir) < 0)
                {
                    closestPoint = point;
                    continue;
                }

                // 当前点到离方向最远点的向量
                var curToFarthest = point - farthestPoint;
                if (curToFarthest.DotProduct(dir) > 0)
                {
                    farthestPoint = point;
                    continue;
                }
            }

            if (closestPoint == null || farthestPoint == null)
            {
                // Reached when the sequence is empty or holds only nulls. AverageCenter returns
                // null in that situation, but this method throws.
                throw ExceptionHelper.CollectionEmpty(nameof(points));
            }

            return Pair.Create(closestPoint, farthestPoint);
        }

        /// <summary>
        /// 按给定点的方向延长
        /// </summary>
        /// <param name="point1">位于时主方向上的点</param>
        /// <param name="extend">点在主方向上延长的距离</param>
        public static XYZ Extend(XYZ point1, XYZ point2, double extend)
        {
            point1.AssertNotNull(nameof(point1));
            point2.AssertNotNull(nameof(point2));

            // Identical points give no direction to normalize, so they are rejected.
            if (point1.AlmostEquals(point2, Constants.Epsilon))
            {
                throw new ArgumentException("给定的两点不能相同。");
            }

            XYZ normalized_vec = (point2 - point1).Normalize();
            // The move goes beyond point2, away from point1. A negative extend moves back toward
            // point1. For (0,0,0), (3,4,0) and extend 5, the unit vector is (0.6,0.8,0) and the
            // result is (6,8,0).
            return point2 + normalized_vec * extend;
        }

        /// <summary>
        /// 两个点分别在给定方向延长
        /// </summary>
        /// <param name="point1">第一个点</param>
        /// <param name="point2">第二个点</param>
        /// <param name="extend1">第一个点的延长值</param>
        /// <param name="extend2">第二个点的延长值</param>
        public static Pair<XYZ, XYZ> Extend(XYZ point1, XYZ point2, double extend1, double extend2)
        {
            point1.AssertNotNull(nameof(point1));
            point2.AssertNotNull(nameof(point2));

            if (point1.AlmostEquals(point2, Constants.Epsilon))
            {
                throw new ArgumentException("给定的两点不能相同。");
            }

            XYZ normalized_vec = (point2 - point1).Normalize();
            // point1 moves backward and point2 forward, so positive values lengthen the segment at
            // both ends. For (0,0,0), (10,0,0), extend1 1 and extend2 2, the result is (-1,0,0)
            // and (12,0,0).
            XYZ resultPt1 = point1 - normalized_vec * extend1;
            XYZ resultPt2 = point2 + normalized_vec * extend2;

            return Pair.Create(resultPt1, resultPt2);
        }

        /// <summary>
        /// 获得给定两个点的中点
        /// </summary>
        public static XYZ GetMidpoint(XYZ point1, XYZ point2)
        {
            point1.AssertNotNull(nameof(point1));
            point2.AssertNotNull(nameof(point2));

            // The midpoint is the component-wise average of the two points.
            return (point1 + point2) / 2;
        }
    }
}
