using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
    /// <summary>
    /// Extension helpers over the Revit Plane type; each method reads only Origin, Normal, XVec and
    /// YVec, or hands off to XyzUtils, LineUtils, Util or PlaneRevit.
    /// </summary>
    public static class PlaneExt
    {
        /// <summary>
        /// Get the distance to the specified point. 
        /// </summary>
        /// <param name="plane">Plane.</param>
        /// <param name="point">Specified point.</param>
        /// <returns>Distance</returns>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static double DistanceTo(Plane plane, XYZ point)
        {
            // Signed distance: positive on the side the normal points to, negative on the other
            // side. It equals the true distance only when Normal is unit length, which Revit plane
            // normals are.
            var v = point - plane.Origin;
            return plane.Normal.DotProduct(v);
        }

        #region Plane Inclusion
        /// <summary>
        /// Returns true if the point lies on this plane, false otherwise.
        /// The tolerance is set to 1e-9, so that even comparing to 
        /// 0 would produce robust results.
        /// </summary>
        /// <remarks>
        /// Plane.DistanceTo function produces a signed distance, 
        /// that's why when it returns zero we could say that the 
        /// point lies on this plane.
        /// Autodesk.Revit.DB.IsZero should be identical to our IsAlmostZero
        /// initialized with 1e-9 as a tolerance value.
        /// </remarks>
        /// <param name="plane">Plane.</param>
        /// <param name="point">Point.</param>
        /// <returns>True if plane contains point. False otherwise.</returns>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static bool Contains(this Plane plane, XYZ point)
        {
            // Uses the signed distance, so a point on either side off the plane fails equally; the
            // tolerance is whatever IsAlmostZero applies.
            return plane.DistanceTo( point ).IsAlmostZero();
        }
        #endregion

        #region Plane Projection
        /// <summary>
        /// Gives the point's in-plane coordinates in the XVec/YVec frame, plus its signed distance.
        /// Example: origin (0,0,5), normal +Z, point (2,3,7) gives distance 2 and uv (2,3).
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static void Project(this Plane plane, XYZ point, out UV uv, out double distance)
        {
            /* 根据文档说明，“XYZ Project(XYZp)方法获取一点在Plane上的投影点***
             * 注意：如果投影点不在Plane上，则原始点root至Plane的矢量是平行于它的法矢量的。”*/
            distance = plane.DistanceTo(point);
            // Stepping back along the normal by the signed distance lands on the plane from either
            // side.
            XYZ proj = point - distance * plane.Normal;
            XYZ xf = proj - plane.Origin;
            
            //平面坐标原点plane.Origin对plane.XVec, plane.YVec的“to”dotProduct值是平面坐标原点在"Plane.XVec, Plane.YVec"
            //坐标系下的坐标值。
            double x = xf.DotProduct(plane.XVec);
            // Dot products give true coordinates only because XVec and YVec are orthonormal; a
            // skewed basis would distort uv.
            double y = xf.DotProduct(plane.YVec);
            uv = new UV(x, y);//返回的新计算的UV投影值
        }

        /// <summary>
        /// Project the original point onto this plane.
        /// </summary>
        /// <remarks>
        /// The result is the same as XyzUtils.PointProjectToPlane. 
        /// </remarks>
        /// <param name="pln">Plane.</param>
        /// <param name="pnt">Original point.</param>
        /// <returns>Projection of the original point to this plane.</returns>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static XYZ Project(this Plane pln, XYZ pnt)
        {
            /* 这个方法是根据Util类中的PointProjectToPlane进行改造而成.
             */
            return XyzUtils.PointProjectToPlane(pnt, pln);
        }

        //Project the line orthogonally onto the plane.
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static Line Project(this Plane p, Line l)
        {
            // Argument order is reversed for LineUtils: line first, plane second.
            return LineUtils.LineProjectOnPlane(l, p);
        }
        #endregion

        #region Plane and vector angle

        /// <summary>
        /// Angle from normal of plane to the vector.
        /// </summary>
        /// <remarks>
        /// The result is the same as XyzUtils.AngleFromPlane.
        /// </remarks>
        /// <param name="pln">Plane.</param>
        /// <param name="vector">Vector.</param>
        /// <returns>Angle.</returns>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static double AngleToVector(Plane pln, XYZ vector)
        {
            // Argument order is reversed for XyzUtils: vector first, plane second.
            return XyzUtils.AngleFromPlane(vector, pln);
        }
        #endregion Plane and vector angle

        /// <summary>
        /// Returns the shortest vector from the specified point to this 
        /// plane. The vector is perpendicular to this plane.
        /// </summary>
        /// <param name="plane">Plane.</param>
        /// <param name="point">Point.</param>
        /// <returns>Shortest vector from point to plane.</returns>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static XYZ ShortestVectorTo(Plane plane, XYZ point)
        {
            /* 查看Util方法ShortestVectorToPlane(XYZ point, Plane plane)
             * 实际上函数返回的是一个指向平面开外侧方向的垂直于平面的方向。
             * 返回的结果是与文档“Returns the vector from this plane to point.”的描述不完全匹配的。
             * 根据文档的说明，似乎得是“-Util.ShortestVectorToPlane(point, plane)”才是需要的。*/
            return -XyzUtils.ShortestVectorToPlane(point, plane);
        }

        #region Plane and Line Intersection
        /// <summary>
        /// Returns the plane/line intersection point. 
        /// Null if the line is not bound and does not intersect the plane.
        /// </summary>
        /// <remarks>The function has slight difference when the line is infinite.</remarks>
        /// <param name="plane">Plane.</param>
        /// <param name="line">Line, can be either infinite or bound.</param>
        /// <returns>Intersection point. Null if the line is not bound and does not intersect the plane.</returns>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static XYZ Intersect(this Plane plane, Line line)
        {
            // pos0 and pos1 only need to be two distinct points on the line; the intersection
            // routine works on the infinite line through them.
            XYZ pos0 = null;
            XYZ pos1 = null;
            if (line.IsBound)
            {
                pos0 = line.GetEndPoint(0);
                pos1 = line.GetEndPoint(1);
                var d0 = plane.DistanceTo(pos0);
                var d1 = plane.DistanceTo(pos1);
                // Both ends strictly on the same side means the segment misses the plane. A zero
                // product, with an end on the plane, still goes on to the intersection.
                if ((d0 * d1).IsPositive()) { return null; }
            }
            else
            {
                pos0 = line.Origin;
                // An unbound line has no endpoints, so a second point is made one direction step
                // from the origin.
                pos1 = pos0 + line.Direction;
            }
            var pos = plane.Origin;
            var normal = plane.Normal;
            // For an unbound line parallel to the plane the result comes from
            // Util.LinePlaneIntersection; nothing here checks for it.
            return Util.LinePlaneIntersection(pos, normal, pos0, pos1);
        }
        #endregion

        #region Plane and Plane Intersection
        /// <summary>
        /// Returns the plane/plane intersection line. If 2 planes are parallel, returns null.
        /// </summary>
        /// <remarks>The function has slight difference when the line is infinite.</remarks>
        /// <param name="x">Plane.</param>
        /// <param name="y">Plane.</param>
        /// <returns>Intersection line. If 2 planes are parallel, returns null.</returns>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static Line Intersect(Plane x, Plane y)
        {
            // Null checks come before IsValidObject, which would otherwise throw on a null
            // reference.
            x.AssertNotNull("x");
            y.AssertNotNull("y");
            if (!x.IsValidObject || !y.IsValidObject)
            {
                throw new Exception("传入的平面是不可用的对象。");
            }
            if (!(x.Normal.IsParallelTo(y.Normal)))
            {
                // The intersection line runs perpendicular to both normals, so its direction is
                // their cross product. It is not normalized.
                var commonVector = x.Normal.CrossProduct(y.Normal);//求解两个平面交线的方向
                // This helper line lies in plane x, crosses the common direction, and cannot be
                // parallel to y, so it always meets y. Its hit is a point on both planes.
                var ln = Autodesk.Revit.DB.Line.CreateUnbound(x.Origin, x.Normal.CrossProduct(commonVector));
                var origin = y.Intersect(ln);
                return Autodesk.Revit.DB.Line.CreateUnbound(origin, commonVector);
            }
            // Parallel planes, including coincident ones, give null, so callers must check for
            // null.
            return null;
        }
        #endregion

        #region Plane direction Comparison
        /// <summary>
        /// Compare two plane's angle to the specified direction.
        /// </summary>
        /// <param name="plane">The first plane.</param>
        /// <param name="other">The other plane.</param>
        /// <param name="direction">Nonzero XYZ object for comparison.</param>
        /// <returns>Integer whether the first's angle to the specified direction is less than(-1), equal to(0) or greater than(1) the other.</returns> 
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static int CompareByAngle(this Plane plane, Plane other, XYZ direction)
        {
            // A zero vector has no angle, so AngleTo would be meaningless.
            if (direction.IsZeroLength())
            {
                throw new ArgumentException("direction");
            }
            var h1 = plane.Normal.AngleTo(direction);
            var h2 = other.Normal.AngleTo(direction);
            // Only the normals' directions matter; where the planes sit in space never affects the
            // order.
            return h1.Compare(h2);
        }
        #endregion

        #region Plane offset
        /// <summary>
        /// Plane offset. 
        /// Create a equal new plane with the same Normal, the new Origin point is the Origin + Normal * Distance.
        /// </summary>
        /// <param name="plane">The plane to be offset..</param>
        /// <param name="distance">Nonzero length.</param>
        /// <returns>An equal new plane with Origin. Origin is the Origin + Normal * Distance.</returns>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static Plane Offset(this Plane plane, double distance)
        {
            // Normalizing makes distance a true length along the normal. A negative distance
            // offsets against the normal.
            var normal = plane.Normal.Normalize();
            normal *= distance;
            var origin = plane.Origin + normal;
            // The new plane keeps the original, non-normalized normal; only the origin moves.
            return PlaneRevit.CreateByNormalAndOrigin(plane.Normal, origin);
        }
        #endregion

        /// <summary>
        /// Findout whether the specified vector parallels with the plane's normal.
        /// </summary>
        /// <param name="p">Plane.</param>
        /// <param name="vec">Vector object.</param>
        /// <returns>True for mutual parallely result, false for otherwise.</returns>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static bool IsParallelTo(this Plane p, XYZ vec)
        {
            // Argument order is reversed for XyzUtils: vector first, plane second.
            return XyzUtils.IsParallel(vec, p);
        }

        /// <summary>
        /// Findout whether this plane is parallel to the input line.
        /// </summary>
        /// <param name="p">Plane.</param>
        /// <param name="l">Line.</param>
        /// <returns>True for result, false for otherwise.</returns>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static bool IsParallelTo(this Plane p, Line l)
        {
            // Argument order is reversed for LineUtils: line first, plane second.
            return LineUtils.IsParallel(l, p, Constants.AngleTolerance);
        }

        #region Plane and plane Inversion
        /// <summary>
        /// Invert the plane, so the 2 planes are total different.
        /// </summary>
        /// <param name="pln">Plane.</param>
        /// <returns>A new instance of the plane, but its Normal and Origin's opposite.</returns>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static Plane Invert(Plane pln)
        {
            // The origin stays put; only the normal flips, so the plane covers the same points but
            // its sides swap.
            pln.AssertNotNull("pln");
            var origin = pln.Origin;
            var normal = -pln.Normal;
            return PlaneRevit.CreateByNormalAndOrigin(normal, origin); 
        }
        #endregion
    }
}
