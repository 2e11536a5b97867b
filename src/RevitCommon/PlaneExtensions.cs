/*
 * Extension methods on Revit Plane for signed distance, on-plane tests, projection, intersection
 * with lines and with another plane, angle comparison, offsetting and reversing orientation.
 * Several are direct forwards to XyzPointUtils, XyzVectorUtils and LineUtils. The logic computed
 * here rests on DistanceTo, whose sign tells which side of the plane a point lies on relative to
 * Normal. New planes are built through PlaneRevit.CreateByNormalAndOrigin.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Runtime.CompilerServices;
using Common;

namespace RevitCommon
{
    /// <summary>
    /// 平面拓展方法
    /// </summary>
    public static class PlaneExtensions
    {

        /// <summary>
        /// 获得一点到平面的带符号距离。如果点在平面上返回0，如果点介于平面的反方向，负数
        /// 否则，正数。
        /// </summary>
        /// <param name="plane"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double DistanceTo(this Plane plane, XYZ point)
        {
            plane.AssertNotNull("plane");
            point.AssertNotNull("point");
            // Signed distance is Normal·(point − Origin), which equals the true distance when
            // Normal has unit length and is positive on the side Normal points to. With origin
            // (0,0,0), normal (0,0,1) and point (2,5,-3), the result is -3.
            XYZ w = point - plane.Origin;
            return plane.Normal.DotProduct(w);
        }

        /// <summary>
        /// 判断点是否在平面上。
        /// </summary>
        /// <param name="plane"></param>
        /// <param name="point"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Contains(this Plane plane, XYZ point, double tolerance = Constants.Epsilon)
        {
            // The point counts as on the plane when its signed distance is within tolerance of
            // zero, on either side.
            return DoubleUtils.IsAlmostZero(DistanceTo(plane, point), tolerance);
        }

        /// <summary>
        /// 投影点到本平面，返回投影点。
        /// </summary>
        /// <param name="pln"></param>
        /// <param name="pnt"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ Project(this Plane pln, XYZ pnt)
        {
            return XyzPointUtils.PointProjectOnPlane(pnt, pln);
        }

        /// <summary>
        /// 投影曲线到本平面，如果线与平面垂直，返回投影点，否则，返回无穷线。
        /// </summary>
        /// <param name="p"></param>
        /// <param name="l"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Line Project(this Plane p, Line l)
        {
            return LineUtils.LineProjectOnPlane(l, p);
        }

        /// <summary>
        /// 返回向量和平面的夹角，为-90到90度。
        /// </summary>
        /// <param name="pln"></param>
        /// <param name="vector"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double AngleToVector(this Plane pln, XYZ vector)
        {
            return XyzVectorUtils.AngleFromPlane(vector, pln);
        }

        /// <summary>
        /// 获得指定点到平面的最小距离向量，与平面法线与方向。
        /// </summary>
        /// <param name="plane"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ ShortestVectorTo(this Plane plane, XYZ point)
        {
            // Negates the vector XyzPointUtils.ShortestVectorToPlane returns, so the result points
            // the opposite way from that helper's.
            return -XyzPointUtils.ShortestVectorToPlane(point, plane);
        }

        /// <summary>
        /// 返回线与平面的交点。如果线与平面平行，返回null,或线是有界线则符合条件才进行
        /// 交点运算， 否则线与平面的交点仍为null，angleTolerance参数是弧度制。
        /// </summary>
        /// <param name="plane"></param>
        /// <param name="line"></param>
        /// <param name="angleTolerance"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ Intersect(this Plane plane, Line line, double angleTolerance = Constants.AngleTolerance)
        {
            // Only bounded lines get the endpoint side test; an unbound line always goes straight
            // to LineUtils.IntersectWithPlane.
            if (line.IsBound)
            {
                //如果与两个端点的距离符号不是一致的，则不满足方程组。
                //有界线才做这样的运算
                var p1 = line.GetEndPoint(0);
                var p2 = line.GetEndPoint(1);
                double p1Dis = plane.DistanceTo(p1);
                double p2Dis = plane.DistanceTo(p2);
                // Both endpoints strictly on the same side make the product positive, so the
                // segment cannot reach the plane. Distances 2 and 5 give 10 and null, while 2 and
                // -1 give -2 and the intersection is computed; an endpoint on the plane gives 0
                // and also passes.
                if ((p1Dis * p2Dis).IsPositive()) return null;
            }
            // The crossing is computed on the infinite line through line.Origin along
            // line.Direction; for a bounded line, the endpoint test above is what keeps it from
            // reporting a point beyond its ends.
            return LineUtils.IntersectWithPlane(plane, line.Origin, line.Direction, angleTolerance);
        }

        /// <summary>
        /// 返回线与平面的交点。如果线与平面平行，返回null，angleTolerance参数是弧度制。
        /// </summary>
        /// <param name="plane"></param>
        /// <param name="lineOrigin"></param>
        /// <param name="lineDirection"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ Intersect(this Plane plane, XYZ lineOrigin, 
            XYZ lineDirection, double angleTolerance = Constants.AngleTolerance)
        {
            return LineUtils.IntersectWithPlane(plane, lineOrigin,
                lineDirection, angleTolerance);
        }

        /// <summary>
        /// 求两个平面的相交线。
        /// </summary>
        /// <param name="plane1"></param>
        /// <param name="plane2"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Line Intersect(this Plane plane1, Plane plane2)
        {
            plane1.AssertNotNull("plane1");
            plane2.AssertNotNull("plane2");
            // Parallel or coincident planes have no single intersection line, so they fall through
            // to null.
            if (!plane1.Normal.IsParallelTo(plane2.Normal, 0.0001745329251994328))
            {
                // n1 × n2 is perpendicular to both normals, so it lies in both planes and gives
                // the direction of their common line.
                XYZ dir1 = plane1.Normal.CrossProduct(plane2.Normal);
                // line1 runs through plane1's origin inside plane1, across the common direction.
                // Because n2·(n1 × dir1) equals (n1·n2)² − |n1|²|n2|², which is nonzero for
                // non-parallel normals, line1 is not parallel to plane2 and crosses it.
                Line line1 = Line.CreateUnbound(plane1.Origin, plane1.Normal.CrossProduct(dir1));
                XYZ point = plane2.Intersect(line1);
                // Consider plane1 z = 0 with normal (0,0,1) and origin (5,0,0), and plane2 x = 0
                // with normal (1,0,0). Then dir1 = (0,1,0), line1 runs along (-1,0,0) from (5,0,0)
                // and meets plane2 at (0,0,0), giving the Y axis.
                return Line.CreateUnbound(point, dir1);
            }
            return null;
        }

        /// <summary>
        /// 通过平面的法向量和给定方向向量的夹角进行比较，数值可能非常接近，需要设置比较误差。
        /// </summary>
        /// <param name="plane"></param>
        /// <param name="other"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int CompareByAngle(this Plane plane, Plane other, XYZ direction)
        {
            #region  parameter's test
            direction.AssertNotZeroVector("direction");

            #endregion
            var angle = plane.Normal.AngleTo(direction);
            var angle1 = other.Normal.AngleTo(direction);
            // Same ordering as the PlanarFace overload, but read from Plane.Normal.
            return angle.Compare(angle1);
        }

        /// <summary>
        /// 按指定距离偏移平面，返回新绘制的平面。
        /// </summary>
        /// <param name="plane"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Plane Offset(this Plane plane, double distance)
        {
            var offset = plane.Normal.Normalize();
            offset *= distance;
            // Unit normal times distance, so distance is the true shift and its sign picks the
            // side; the new plane keeps the original normal.
            var origin1 = plane.Origin + offset;
            return PlaneRevit.CreateByNormalAndOrigin(plane.Normal,origin1);
        }

        /// <summary>
        /// 判断指定的矢量是否和平面平行。
        /// </summary>
        /// <param name="pln"></param>
        /// <param name="vector"></param>
        /// <param name="angleTolerance">弧度制</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsParallelTo(this Plane pln, XYZ vector, double angleTolerance = Constants.AngleTolerance)
        {
            return XyzVectorUtils.IsParallel(vector, pln, angleTolerance);
        }

        /// <summary>
        /// 判断给定的线与面是否平行，由线所在的方向向量与面法线方向的夹角决定。
        /// </summary>
        /// <param name="pln"></param>
        /// <param name="line"></param>
        /// <param name="angleTolerance">弧度制</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsParallelTo(this Plane pln, Line line, double angleTolerance = Constants.AngleTolerance)
        {
            return LineUtils.IsParallel(line, pln, angleTolerance);
        }

        /// <summary>
        /// 通过反转Normal向量，获取平面的另一个端面。
        /// </summary>
        /// <param name="pln"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Plane Invert(this Plane pln)
        {
            pln.AssertNotNull("pln");

            XYZ origin = pln.Origin;
            // Flipping only the normal keeps the same set of points but reverses which side counts
            // as positive, so DistanceTo on the result returns the negated value for every point.
            XYZ normal = -pln.Normal;

            return PlaneRevit.CreateByNormalAndOrigin(normal: normal, origin: origin);
        }
    }
}
