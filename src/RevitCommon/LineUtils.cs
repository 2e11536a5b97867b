/*
 * Geometry helpers for Revit Line objects, covering equality, projection, parallel and coplanar
 * tests, closest points, distances, angles, bisector planes and extension. Most methods accept
 * bounded or unbounded lines and branch on IsBound, after Assert* checks on their arguments.
 * GetOverlappedPoints finds the closest points of two infinite lines and feeds the contact tests,
 * BisectorPlane, BoundDistance and UnboundToBoundDistance. GetProjectResult supplies the overlap
 * interval used by IsParallelOverlapped and by BoundDistance's parallel branch. Distance picks
 * BoundDistance, UnboundDistance or UnboundToBoundDistance according to which lines are bounded.
 * The class holds no state.
 */
#region using
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;

using Wintellect.PowerCollections;
using RPair = Common.RPair;
using Math = System.Math;

using Common;
using System.Runtime.CompilerServices;
#endregion

namespace RevitCommon
{
	/// <summary>
	/// 线段工具类。
	/// </summary>
	public static class LineUtils
	{

		#region 线段相等


		/// <summary>
		/// 如果线都为有界才能比较相等。否则，同时没有界的情况下相等方向向量端点相同。
		/// 
		/// 特例：两者都无界，可以认为都是相同方向、原点相同的直线
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Equals(Autodesk.Revit.DB.Line line1, Autodesk.Revit.DB.Line line2, double angleTolerance, double distTolerance)
		{

			#region Abort some special situation.


			// The same reference counts as equal before any null check, so two nulls compare
			// equal.
			if (ReferenceEquals(line1, line2))
			{
				return true;
			}

			// After the reference check only one side can be null here, and a single null never
			// equals a line.
			if (line1 == null || line2 == null)
			{
				return false;
			}

			#endregion


			// Bound segments are equal regardless of orientation: endpoints must match either
			// straight or swapped, so (0,0,0)-(1,0,0) equals (1,0,0)-(0,0,0); angleTolerance is
			// not used on this path.
			if (line1.IsBound && line2.IsBound)
			{

				XYZ line1Point1 = line1.GetEndPoint(0);
				XYZ line1Point2 = line1.GetEndPoint(1);
				XYZ line2Point1 = line2.GetEndPoint(0);
				XYZ line2Point2 = line2.GetEndPoint(1);

				return (line1Point1.AlmostEquals(line2Point1, distTolerance) && line1Point2.AlmostEquals(line2Point2, distTolerance)
					|| line1Point1.AlmostEquals(line2Point2, distTolerance) && line1Point2.AlmostEquals(line2Point1, distTolerance));

			}
			else if (!(line1.IsBound) && !(line2.IsBound))
			{

				XYZ line1Direct = line1.Direction;
				XYZ line2Direct = line2.Direction;

				// 无界，只需要根据方向向量是否平行，一个在另一个上任意点是否在一个直线上。

				return line1Direct.IsParallelTo(line2Direct, angleTolerance) && line1.UnboundContains(line2.Origin, distTolerance);

			}
			else
			{
				// A bound line and an unbound line are never equal, however they lie.
				return false;
			}
		}

		#endregion

		#region 有界


		/// <summary>
		/// 获得该直线的一个无界副本。
		/// </summary>
		/// <param name="line"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Autodesk.Revit.DB.Line GetUnbound(Autodesk.Revit.DB.Line line)
		{

			line.AssertNotNull("line");

			// The clone is made unbound, so the caller's line keeps its bounds; an already unbound
			// line is simply cloned.
			Autodesk.Revit.DB.Line clone = line.Clone() as Autodesk.Revit.DB.Line;
			if (line.IsBound) clone?.MakeUnbound();        // 解除边界。

			return clone;
		}


		#endregion

		#region 投影


		/// <summary>
		/// 直线投影到平面。如果直线和平面法向量平行，则返回 null
		/// </summary>
		/// <param name="line"></param>
		/// <param name="plane"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Autodesk.Revit.DB.Line LineProjectOnPlane(Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.Plane plane)
		{

			#region 参数检查


			line.AssertNotNull("line");
			plane.AssertNotNull("plane");

			// A direction along the normal would project to a single point, which cannot form a
			// line, so null is returned instead.
			if (line.Direction.IsParallelTo(plane.Normal, Constants.AngleTolerance))
			{
				return null;
			}
			#endregion

			if (line.IsBound)
			{
				// A bound line is mapped endpoint by endpoint, so the result keeps the input's
				// start-to-end order.
				XYZ startPnt = XyzPointUtils.PointProjectOnPlane(line.GetEndPoint(0), plane);
				XYZ endPnt = XyzPointUtils.PointProjectOnPlane(line.GetEndPoint(1), plane);
				return Autodesk.Revit.DB.Line.CreateBound(startPnt, endPnt);
			}
			else
			{
				XYZ newOrigin = XyzPointUtils.PointProjectOnPlane(line.Origin, plane);
				// The direction is projected too, so the line lies in the plane; it is not along the
				// normal, as that was rejected above.
				XYZ newDir = XyzVectorUtils.VectorProjectToPlane(line.Direction, plane).Normalize();
				return Autodesk.Revit.DB.Line.CreateUnbound(newOrigin, newDir);
			}
		}


		/// <summary>
		/// 线段投影到另一条线段。
		/// 其基本逻辑是：先求出 line2 端点在 line1 所在直线上的投影，再判断两者是否有重叠部分。
		/// </summary>
		/// <param name="line1"></param>
		/// <param name="line2"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static BoundLineProjectionResult GetProjectResult(Autodesk.Revit.DB.Line line1, Autodesk.Revit.DB.Line line2)
		{

			#region 参数检查


			// line2 must be bound because both of its endpoints are projected.
			line1.AssertNotNull("line1");
			line2.AssertBound("line2");


			#endregion


			// The projection runs on a clone, so line1 itself stays bound.
			Autodesk.Revit.DB.Line line = line1.Clone() as Autodesk.Revit.DB.Line;
			line.MakeUnbound();     // 使用无界线段才能投影到直线上。

			XYZ point11 = line1.GetEndPoint(0);
			XYZ point12 = line1.GetEndPoint(1);
			XYZ point21 = line2.GetEndPoint(0);    // 求投影
			XYZ point22 = line2.GetEndPoint(1);

			// Projecting onto the unbound clone gives the foot of the perpendicular from each
			// line2 endpoint onto line1's infinite line; these feet go into the result's
			// constructor.
			IntersectionResult projOn2 = line.Project(point21);
			XYZ point31 = projOn2.XYZPoint;
			projOn2 = line.Project(point22);
			XYZ point32 = projOn2.XYZPoint;

			List<XYZ> list = new List<XYZ>
		{
			point11,
			point12,
			point31,
			point32
		};   // 共线后的4个关键点。

			// Sorting the four collinear points along line1's direction lets overlap be read from
			// positions: if line1's two endpoints take slots 0 and 1, or 2 and 3, in either order,
			// the spans are disjoint or only touch.
			list.Sort(new PointDirectionComparer(line1.Direction));

			// The projected endpoints are always recorded. Example with line1 from x=0 to x=10:
			// projections 12..15 sort as 0,10,12,15 (no overlap), 10..15 sort as 0,10,10,15
			// (touching, also no overlap), and 4..15 sort as 0,4,10,15, matching no test, so they
			// overlap.
			BoundLineProjectionResult result = new BoundLineProjectionResult(point31, point32);

			// 判断重叠的情况。
			if ((list[0].AlmostEquals(point11) && list[1].AlmostEquals(point12)) // 不重叠。
				|| (list[1].AlmostEquals(point11) && list[0].AlmostEquals(point12))
				|| (list[2].AlmostEquals(point11) && list[3].AlmostEquals(point12))
				|| (list[3].AlmostEquals(point11) && list[2].AlmostEquals(point12)))
			{
				return result; // result.PointsOnBoundLine = null.
			}
			else // 重叠的情况。
			{
				// When the spans overlap, the middle two sorted points bound the shared interval,
				// for example 4 and 10 for projections 4..15.
				result.PointsOnBoundLine = Pair.Create(list[1], list[2]);
				return result;
			}
		}
		#endregion

		#region 相交相关


		/// <summary>
		/// 两条直线是否共线。
		/// </summary>
		/// <param name="line"></param>
		/// <param name="other"></param>
		/// <param name="tolerance"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsCollinear(Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.Line other, double tolerance)
		{

			line.AssertNotNull("line");
			other.AssertNotNull("other");

			// Collinear means parallel within Constants.AngleTolerance with other's origin on
			// line's infinite extension; tolerance here is a distance, not an angle.
			return IsParallel(line, other, Constants.AngleTolerance) && CurveUtils.UnboundContains(line, other.Origin, tolerance);
		}

		/// <summary>
		/// 两条直线是否共面（平行或相交）。
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsCoplanar(Autodesk.Revit.DB.Line line1, Autodesk.Revit.DB.Line line2)
		{
			// Parallel lines always share a plane, so they return true before any intersection is
			// tried, using a fixed angular tolerance rather than a parameter.
			if (IsParallel(line1, line2, 0.00052338353))
			{
				return true;
			}

			// Non-parallel lines share a plane only if they meet; unbounded copies are compared so
			// that segments whose extensions cross still count, with Overlap read as meeting.
			Autodesk.Revit.DB.Line unbound1 = LineExtensions.GetUnbound(line1);
			Autodesk.Revit.DB.Line unbound2 = LineExtensions.GetUnbound(line2);

			return unbound1.Intersect(unbound2) == SetComparisonResult.Overlap;
		}

		/// <summary>
		/// 两条直线是否平行。
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsParallel(Autodesk.Revit.DB.Line line1, Autodesk.Revit.DB.Line line2, double angleToler)
		{
			// Only the directions are compared, so the positions of the lines play no part.
			return XyzVectorUtils.IsParallel(line1.Direction, line2.Direction, angleToler);
		}

		/// <summary>
		/// 直线是否和平面平行。
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsParallel(Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.Plane plane, double angleToler)
		{
			// Only the line's direction is tested against the plane; where the line lies relative
			// to the plane is not considered.
			return XyzVectorUtils.IsParallel(line.Direction, plane, angleToler);
		}

		/// <summary>
		/// 两条直线是否垂直。
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsPerpendicular(Autodesk.Revit.DB.Line line1, Autodesk.Revit.DB.Line line2, double angleToler)
		{
			// As with IsParallel, only directions matter, so skew lines can also test
			// perpendicular.
			return XyzVectorUtils.IsPerpendicular(line1.Direction, line2.Direction, angleToler);
		}

		/// <summary>
		/// 两条平行直线之间的距离。不平行时抛出异常。
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double ParallelDistance(Autodesk.Revit.DB.Line line1, Autodesk.Revit.DB.Line line2)
		{
			line1.AssertNotNull("line1");
			line2.AssertNotNull("line2");

			// Non-parallel lines have no single separation, so they raise
			// InvalidOperationException instead of returning a value.
			if (!IsParallel(line1, line2, Constants.AngleTolerance))
			{
				throw new InvalidOperationException(Locale.RevitExceptions.NotParallel);
			}

			// The distance is the length from line2's origin to its foot on line1's infinite line;
			// for parallel lines any point gives the same value, e.g. the X axis and a line along
			// X through (0,3,4) give 5.
			return (XyzPointUtils.ProjectToUnboundLine(line2.Origin, line1) - line2.Origin).GetLength();
		}

		/// <summary>
		/// line2 的两个端点投影到 line1 所在直线后是否都落在 line1 上。
		/// </summary>
		/// <param name="line1"></param>
		/// <param name="line2"></param>
		/// <param name="tolerance"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsOver(Autodesk.Revit.DB.Line line1, Autodesk.Revit.DB.Line line2, double tolerance = Constants.Epsilon)
		{

			// Each line2 endpoint is dropped onto line1's infinite line and the foot must lie on
			// bounded line1; line1 x=0..10 and line2 (2,5,0)-(8,-1,3) give feet at x=2 and x=8, so
			// true.
			return line1.Contains(line1.UnboundProject(line2.GetEndPoint(0)), tolerance)
			&& line1.Contains(line1.UnboundProject(line2.GetEndPoint(1)), tolerance);
		}


		/// <summary>
		/// 两条线段是否平行且有重叠部分，重叠长度需大于容差。
		/// </summary>
		/// <param name="line"></param>
		/// <param name="other"></param>
		/// <param name="tolerance"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsParallelOverlapped(Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.Line other, double tolerance)
		{

			line.AssertBound("line");
			other.AssertBound("other");

			// The angle check uses the fixed Constants.AngleTolerance; the tolerance parameter
			// only limits the overlap length.
			if (!IsParallel(line, other, Constants.AngleTolerance))
			{
				return false;
			}

			if (!line.IsBound || !other.IsBound)
			{
				return true;
			}

			// GetProjectResult gives the shared interval along line; no pair means the segments
			// are disjoint or merely touch.
			BoundLineProjectionResult projectResult = line.GetProjectResult(other);
			if (projectResult.PointsOnBoundLine.IsAllNull())
			{
				return false;
			}

			// The overlap must be strictly longer than tolerance, e.g. spans 0..10 and 9.5..15
			// overlap by 0.5, so tolerance 0.5 returns false.
			double length = projectResult.PointsOnBoundLine.First.DistanceTo(projectResult.PointsOnBoundLine.Second);
			return length > tolerance;
		}





		/// <summary>
		/// L 型接触，两线段在端点处相接。
		/// </summary>
		/// <param name="line1"></param>
		/// <param name="line2"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[Obsolete("不宜放在底层工具中，可放在使用的代码模块里。")]
		public static bool IsL(Autodesk.Revit.DB.Line line1, Autodesk.Revit.DB.Line line2)
		{

			line1.AssertBound("line1");
			line2.AssertBound("line2");

			// Parallel lines, collinear ones included, have no unique closest pair, so they are
			// rejected before GetOverlappedPoints, which returns null for them.
			if (IsParallel(line1, line2, Constants.AngleTolerance))
			{
				return false; // 包含共线情况。
			}

			// pair holds the closest points of the two infinite lines; an L needs each point to be
			// either outside its own segment or at one of its ends.
			RPair<XYZ, XYZ> pair = GetOverlappedPoints(line1, line2, 0.0001745329251994328);
			return (!line1.Contains(pair.First) || line1.IsEndPoint(pair.First))
				&& (!line2.Contains(pair.Second) || line2.IsEndPoint(pair.Second));
		}

		/// <summary>
		/// T 字型接触。
		/// </summary>
		/// <param name="line1"></param>
		/// <param name="line2"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[Obsolete("不宜放在底层工具中，可放在使用的代码模块里。")]
		public static bool IsT(Autodesk.Revit.DB.Line line1, Autodesk.Revit.DB.Line line2)
		{

			line1.AssertBound("line1");
			line2.AssertBound("line2");

			if (IsParallel(line1, line2, Constants.AngleTolerance))
			{
				return false;
			}

			// A T needs line1's closest point strictly inside line1 while line2's point lies
			// outside line2 or at an end, so the argument order decides which line is the stem.
			RPair<XYZ, XYZ> pair = GetOverlappedPoints(line1, line2, 0.0001745329251994328);
			return line1.Contains(pair.First) && !line1.IsEndPoint(pair.First)
				&& (!line2.Contains(pair.Second) || line2.IsEndPoint(pair.Second));
		}

		/// <summary>
		/// 十字型接触。
		/// </summary>
		/// <param name="line1"></param>
		/// <param name="line2"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[Obsolete("迁移")]
		public static bool IsCross(Autodesk.Revit.DB.Line line1, Autodesk.Revit.DB.Line line2)
		{

			line1.AssertBound("line1");
			line2.AssertBound("line2");

			if (IsParallel(line1, line2, Constants.AngleTolerance))
			{
				return false;
			}

			// A cross needs both closest points strictly inside their own segments.
			RPair<XYZ, XYZ> pair = GetOverlappedPoints(line1, line2, 0.0001745329251994328);
			return line1.Contains(pair.First) && !line1.IsEndPoint(pair.First)
				&& line2.Contains(pair.Second) && !line2.IsEndPoint(pair.Second);
		}

		#endregion
		#region 运算


		/// <summary>
		/// 比较大小。
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int Compare(Autodesk.Revit.DB.Line line1, Autodesk.Revit.DB.Line line2)
		{
			// 先比较方向角。
			XYZ point11 = line1.GetEndPoint(0);
			XYZ point12 = line1.GetEndPoint(1);
			XYZ point21 = line2.GetEndPoint(0);
			XYZ point22 = line2.GetEndPoint(1);

			// Lines are ordered first by XY heading from Atan2, which lies in (-π, π]; a vector
			// (1,1) gives π/4, and Z is ignored in this key.
			XYZ vec1 = point12 - point11;
			XYZ vec2 = point22 - point21;

			double ang1 = Math.Atan2(vec1.Y, vec1.X);
			double ang2 = Math.Atan2(vec2.Y, vec2.X);

			int result = ang1.Compare(ang2);
			if (result == 0)
			{
				// Equal headings fall to D, the XY cross product of end and start over the length,
				// i.e. the signed distance of the line from the origin: (0,1)->(1,1) gives 1 and
				// (0,2)->(5,2) gives 10/5=2.
				double D1 = (point12.X * point11.Y - point12.Y * point11.X) / vec1.GetLength();
				double D2 = (point22.X * point21.Y - point22.Y * point21.X) / vec2.GetLength();

				result = D1.Compare(D2);

				if (result == 0)
				{
					// Remaining ties compare the distances of the start points, then the end
					// points, from the world origin; lines equal in all four keys return 0.
					result = point11.GetLength().Compare(point21.GetLength());

					if (result == 0)
					{
						result = point12.GetLength().Compare(point22.GetLength());
					}
				}
			}

			return result;
		}

		#endregion

		#region Unbound 系列方法


		/// <summary>
		/// 无界直线和平面的交点。
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[Obsolete("使用更简单的实现 IntersectWithPlane")]
		public static XYZ UnboundLineIntersectPlane(Autodesk.Revit.DB.Line ubLine, Autodesk.Revit.DB.Plane plane)
		{

			#region Check parameters.


			// Only unbound lines are accepted.
			ubLine.AssertUnbound("ubLine");
			plane.AssertNotNull("plane");


			#endregion


			XYZ vec1 = ubLine.Direction;             // 该条直线的方向向量。
			XYZ normal = plane.Normal;               // 平面的法向量。

			// the denominator.
			double lineDot = vec1.DotProduct(normal);
			// A direction nearly perpendicular to the normal means the line runs along the plane,
			// so there is no single crossing and null is returned.
			if (DoubleUtils.IsAlmostZero(lineDot, 1e-6))             // 分母接近于 0 则无交点。
			{
				return null;      // 无解。
			}

			// 方向和平面法向量几乎平行时，直接取直线原点在平面上的投影。
			if (vec1.IsParallelTo(normal, 0.0001745329251994328))
			{
				return ubLine.Origin.Project(plane);
			}

			// 取直线上两个点，并将其投影到平面上。
			XYZ toGetAValueAround = ubLine.Origin;
			// Two points on the line, its origin and a point 1000 units along the direction, are
			// dropped onto the plane; the line through their images is the line's shadow in the
			// plane, which the line crosses at the plane.
			XYZ extendToABigValue = toGetAValueAround + vec1 * 1000d;
			XYZ origin = plane.Origin;

			// Each diff is the signed offset from the plane along its normal, and subtracting
			// normal times diff drops the point onto the plane.
			double diff1 = (toGetAValueAround - origin).DotProduct(normal);
			double diff2 = (extendToABigValue - origin).DotProduct(normal);

			XYZ insider_Point1 = toGetAValueAround - normal * (diff1);
			XYZ insider_Point2 = extendToABigValue - normal * (diff2);

			XYZ ininitesmalDirection = insider_Point2 - insider_Point1;
			if (ininitesmalDirection.IsZeroLength())
			{
				// 两个投影点重合，直接作为交点。
				return insider_Point1;
			}

			// The shadow line is created unbound, so Intersect compares two infinite lines.
			Autodesk.Revit.DB.Line pseudoBoundLine = Autodesk.Revit.DB.Line.CreateUnbound(insider_Point1, insider_Point2 - insider_Point1);

			// 求交集。
			IntersectionResultArray results;
			SetComparisonResult comparisonResult = ubLine.Intersect(pseudoBoundLine, out results);

			// Overlap with exactly one result gives the crossing point; any other result count
			// raises InvalidOperationException.
			if (comparisonResult == SetComparisonResult.Overlap)
			{
				if (results.Size == 1)
				{
					return results[0].XYZPoint;
				}
				else
				{
					throw new InvalidOperationException("UnboundLineIntersectPlane() 方法内部调用API求直线相交结果集合数量≠1");
				}
			}
			else
			{

				// When the API reports no overlap, the closest point on ubLine to the shadow line
				// is returned; First is the point on ubLine.
				RPair<XYZ, XYZ> pair = GetOverlappedPoints(ubLine, pseudoBoundLine, 0.0001745329251994328);
				return pair.First;
			}

		}





		#endregion

		#region 计算


		/// <summary>
		/// 与平面的交点。直线和平面平行时返回 null。
		/// </summary>
		/// <param name="plane"></param>
		/// <param name="lineOrigin"></param>
		/// <param name="lineDirection"></param>
		/// <param name="angleTolerance"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static XYZ IntersectWithPlane(Autodesk.Revit.DB.Plane plane, XYZ lineOrigin, XYZ lineDirection, double angleTolerance = Constants.AngleTolerance)
		{

			#region 检查参数

			plane.AssertNotNull("plane");
			lineOrigin.AssertNotNull("lineOrigin");
			lineDirection.AssertNotNull("lineDirection");

			#endregion


			// A direction perpendicular to the normal runs parallel to the plane, giving no
			// crossing or infinitely many, so null is returned.
			if (lineDirection.IsPerpendicularTo(plane.Normal, angleTolerance))
			{
				return null;
			}

			double offset = lineDirection.DotProduct(plane.Normal);

			// scale solves (lineOrigin + scale*d - planeOrigin)·n = 0, and d need not be a unit
			// vector: origin (1,2,0), d (0,0,2) and plane z=5 with normal (0,0,1) give offset 2,
			// scale 5/2=2.5 and point (1,2,5).
			double scale = (plane.Origin - lineOrigin).DotProduct(plane.Normal) / offset;

			// 以 lineOrigin 为起点
			return lineOrigin + scale * lineDirection;
		}


		/// <summary>
		/// 确定平面。
		/// 
		/// 两直线共面的情况有两种：
		/// 
		/// 1 平行。
		/// 
		/// 2 相交。
		/// </summary>
		/// <param name="line1"></param>
		/// <param name="line2"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Autodesk.Revit.DB.Plane GetCoplanarPlane(Autodesk.Revit.DB.Line line1, Autodesk.Revit.DB.Line line2)
		{

			line1.AssertNotNull("line1");
			line2.AssertNotNull("line2");

			// Collinear lines do not fix a plane, so they throw here, before the parallel branch
			// that would otherwise catch them.
			if (line1.IsCollinearTo(line2))
			{
				throw new InvalidOperationException("Cannot determine a plane from two collinear lines.");
			}
			else if (line1.IsParallelTo(line2))
			{
				// For parallel lines the plane passes through line1's origin, a point one
				// direction step along line1, and line2's origin, which is off line1 because
				// collinear lines were rejected.
				return PlaneRevit.CreateByThreePoints(line1.Origin, line1.Origin + line1.Direction, line2.Origin);
			}
			else
			{
				XYZ origin = line1.Origin;
				// For crossing lines the normal is the cross product of the directions, placed at
				// line1's origin; for skew lines this plane contains line1 but not line2.
				XYZ normal = line1.Direction.CrossProduct(line2.Direction);

				return PlaneRevit.CreateByNormalAndOrigin(normal, origin);
			}
		}
		#endregion

		#region 比较


		/// <summary>
		/// </summary>
		/// <param name="line1"></param>
		/// <param name="line2"></param>
		/// <param name="points">
		/// 两条线端到端接合的点对。
		/// </param>
		/// <returns>是否端到端。</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsEndToEnd(Autodesk.Revit.DB.Line line1, Autodesk.Revit.DB.Line line2, out Pair<XYZ, XYZ> points)
		{

			#region 参数检查


			line1.AssertNotNull("line1");
			line2.AssertNotNull("line2");

			#endregion

			// Unbound lines have no endpoints to join, so they return false with a default pair.
			if (!line1.IsBound || !line2.IsBound)
			{
				points = Pair.CreateDefault<XYZ, XYZ>();
				return false;
			}

			#region 线段端到端条件判断


			XYZ line1Pnt1 = line1.GetEndPoint(0);      // 直线 1 的一个端点
			XYZ line1Pnt2 = line1.GetEndPoint(1);      // 直线 1 的另一个端点
			XYZ line2Pnt1 = line2.GetEndPoint(0);      // 直线 2 的一个端点
			XYZ line2Pnt2 = line2.GetEndPoint(1);      // 直线 2 的另一个端点


			// The four endpoint pairings are tried in order and only the first coincident one is
			// examined; if its Contains check fails, later pairings are not tried and the method
			// returns false.
			if (line1Pnt1.IsAlmostEqualTo(line2Pnt1))
			{
				// Requiring line1's other end to be off line2 rules out segments that share an end
				// and fold back over each other, such as (0,0,0)-(5,0,0) against (0,0,0)-(10,0,0).
				if (!line2.Contains(line1Pnt2))            // 进一步判断另一端点不在对方直线上。
				{
					points = new Pair<XYZ, XYZ>(line1Pnt1, line2Pnt1);
					return true;
				}
			}
			else if (line1Pnt1.IsAlmostEqualTo(line2Pnt2))
			{
				if (!line2.Contains(line1Pnt2))            // 进一步判断另一端点不在对方直线上。
				{
					points = new Pair<XYZ, XYZ>(line1Pnt1, line2Pnt2);
					return true;
				}
			}
			else if (line1Pnt2.IsAlmostEqualTo(line2Pnt1))
			{
				if (!line2.Contains(line1Pnt1))            // 进一步判断另一端点不在对方直线上。
				{
					points = new Pair<XYZ, XYZ>(line1Pnt2, line2Pnt1);
					return true;
				}
			}
			else if (line1Pnt2.IsAlmostEqualTo(line2Pnt2))
			{
				if (!line2.Contains(line1Pnt1))            // 进一步判断另一端点不在对方直线上。
				{
					points = new Pair<XYZ, XYZ>(line1Pnt2, line2Pnt2);
					return true;
				}
			}

			#endregion


			// This is reached when no endpoints coincide or the chosen pairing failed its Contains
			// check; the out pair is then the default.
			points = Pair.CreateDefault<XYZ, XYZ>();
			return false;
		}

		#endregion

		#region 距离计算

		/// <summary>
		/// 求两条直线上距离最近的点对。如果直线平行，会返回 null。
		/// </summary>
		/// <param name="line1"></param>
		/// <param name="line2"></param>
		/// <param name="angleTolerance"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static RPair<XYZ, XYZ> GetOverlappedPoints(Autodesk.Revit.DB.Line line1, Autodesk.Revit.DB.Line line2, double angleTolerance)
		{

			line1.AssertNotNull("line1");
			line2.AssertNotNull("line2");

			// Parallel lines would make the denominator below zero and have no unique closest
			// pair, so null is returned; BoundDistance tests for this null.
			if (line1.IsParallelTo(line2, angleTolerance))
			{
				return null;
			}

			XYZ origin1 = line1.Origin;
			XYZ origin2 = line2.Origin;

			XYZ direction1 = line1.Direction;
			XYZ direction2 = line2.Direction;
			XYZ originPoint = origin1 - origin2;  // 直线1起点 - 直线2起点形成的向量。

			// With w = origin1 - origin2, a=d1·d1, b=d1·d2, c=d2·d2, d=d1·w and e=d2·w, the
			// closest points of the infinite lines sit at s=(be-cd)/(ac-b²) on line1 and
			// t=(ae-bd)/(ac-b²) on line2.
			double formula1 = direction1.DotProduct(direction1);
			double formula2 = direction1.DotProduct(direction2);
			double formula3 = direction2.DotProduct(direction2);
			double formula4 = direction1.DotProduct(originPoint);
			double formula5 = direction2.DotProduct(originPoint);

			// 相同的分母。
			double formula14DRange = formula1 * formula3 - formula2 * formula2;

			double range = (formula2 * formula5 - formula3 * formula4) / formula14DRange;        // 直线1上最近点的参数。

			double range1 = (formula1 * formula5 - formula2 * formula4) / formula14DRange;        // 直线2上最近点的参数。

			// Example: line1 is the X axis from the origin and line2 runs along Y through (2,3,1);
			// w=(-2,-3,-1), a=c=1, b=0, d=-2 and e=-3 give s=2 and t=-3, so the pair is (2,0,0)
			// and (2,0,1).
			XYZ overlappointOnBoundLine1 = origin1 + direction1 * range;
			XYZ overlappointOnBoundLine2 = origin2 + direction2 * range1;

			return RPair.Create(overlappointOnBoundLine1, overlappointOnBoundLine2);
		}



		#endregion
		#region CreateBisectorPlane


		/// <summary>
		/// 求两条直线的角平分面。
		/// </summary>
		/// <param name="line1"></param>
		/// <param name="line2"></param>
		/// <param name="angleTolerance"></param>
		/// <returns>角平分面</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Autodesk.Revit.DB.Plane BisectorPlane(Autodesk.Revit.DB.Line line1, Autodesk.Revit.DB.Line line2, double angleTolerance)
		{

			#region Check parameters.


			line1.AssertNotNull("line1");
			line2.AssertNotNull("line2");

			// Parallel lines have no angle to bisect, so ParallelException is raised.
			if (IsParallel(line1, line2, angleTolerance))
			{
				throw new ParallelException("两条平行的直接不能确定角平分面");
			}

			#endregion

			// For non-parallel lines the closest pair is non-null, and interPnt1 on line1 becomes
			// the plane origin, so for skew lines the plane is anchored on line1.
			var pnts = line1.GetOverlappedPoints(line2, 0.0001745329251994328);
			XYZ interPnt1 = pnts.First;
			XYZ interPnt2 = pnts.Second;

			Func<Autodesk.Revit.DB.Line, XYZ, XYZ> GetFarDirection = (line, interPnt) =>
			{
				// The local helper points each direction from the closest point toward the line's
				// origin; when the origin is the closest point itself the dot is 0 and the line's
				// own direction is kept.
				XYZ vec = line.Origin - interPnt;   // 交点到直线原点的向量。

				double dot = vec.DotProduct(line.Direction);   // vec 和直线方向向量的点积。

				if (dot.GreaterOrEqual(0))
				{
					// 同向
					return line.Direction;
				}
				else
				{
					return -line.Direction;
				}

			};

			// Using directions toward each origin decides which of the two angles between the
			// lines gets bisected.
			XYZ vec1 = GetFarDirection(line1, interPnt1);
			XYZ vec2 = GetFarDirection(line2, interPnt2);

			// The plane is spanned by the bisector of the two chosen directions and by their
			// common normal, so it contains the bisector and is perpendicular to the plane of the
			// two lines.
			XYZ dir2 = vec1.GetBisector(vec2, angleTolerance);

			XYZ dir1 = vec1.CrossProduct(vec2).Normalize();

			// 获得角平分面。
			Autodesk.Revit.DB.Plane bisectorPlane = PlaneRevit.CreateByOriginAndBasis(interPnt1, dir2, dir1);

			return bisectorPlane;
		}


		#endregion
		#region 混合算法


		/// <summary>
		/// 求远离点的方向，返回的方向必须是共线方向，要么同向要么反向。
		/// </summary>
		/// <param name="line"></param>
		/// <param name="pnt"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static XYZ GetFarDirection(Autodesk.Revit.DB.Line line, XYZ pnt)
		{

			#region 参数检查

			// A bound line is needed because the choice depends on its endpoints and midpoint.
			line.AssertBound("line");

			#endregion

			// pnt is first dropped onto the infinite line, so only its position along the line
			// matters, including positions beyond either end.
			XYZ UBPnt = line.UnboundProject(pnt);

			XYZ p1 = line.GetEndPoint(0);
			XYZ p2 = line.GetEndPoint(1);

			// A foot at the midpoint is equally near both ends, so the line's own direction is
			// returned.
			if (UBPnt.IsAlmostEqualTo(line.GetMidpoint()))
			{
				// 投影点在中点时取直线方向。
				return line.Direction;
			}
			else
			{
				// 顺序由线段自身控制。
				if (UBPnt.DistanceTo(p2).GreaterThan(UBPnt.DistanceTo(p1)))
				{
					// The foot is nearer p1, so start-to-end points away from it: line
					// (0,0,0)-(10,0,0) with pnt (2,5,0) has foot (2,0,0), 8 from p2 and 2 from p1,
					// giving +X.
					return line.Direction;
				}
				else
				{
					// The foot is nearer p2, so the reversed direction points away from it.
					return -line.Direction;
				}
			}
		}


		/// <summary>
		/// 求两条线段距离最近的端点对。
		/// 
		/// 返回去的顺序是参数的先后顺序。
		/// </summary>
		/// <param name="line1"></param>
		/// <param name="line2"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Pair<XYZ, XYZ> GetCloseEndPointPair(Autodesk.Revit.DB.Line line1, Autodesk.Revit.DB.Line line2)
		{

			#region 参数检查

			line1.AssertNotNull("line1");
			line2.AssertNotNull("line2");

			#endregion

			// Endpoints are read directly with GetEndPoint; this method makes no bound check of
			// its own.
			Pair<XYZ, XYZ> resultPair = new Pair<XYZ, XYZ>();

			XYZ line1Pnt1 = line1.GetEndPoint(0);
			XYZ line1Pnt2 = line1.GetEndPoint(1);
			XYZ line2Pnt1 = line2.GetEndPoint(0);
			XYZ line2Pnt2 = line2.GetEndPoint(1);
			XYZ[] line1Pnts = { line1Pnt1, line1Pnt2 };
			XYZ[] line2Pnts = { line2Pnt1, line2Pnt2 };

			// min starts at double.MaxValue, so the first pairing is always taken.
			double min = double.MaxValue;

			foreach (var 线1端点 in line1Pnts)
				foreach (var 线2端点 in line2Pnts)
				{
					double d = 线1端点.DistanceTo(线2端点);

					// Pairings run (start,start), (start,end), (end,start), (end,end);
					// !GreaterThan lets ties replace earlier picks, so the last of equally close
					// pairs wins, with line1's endpoint always in First.
					if (!d.GreaterThan(min))
					{
						resultPair.First = 线1端点;
						resultPair.Second = 线2端点;
						min = d;
					}
				}

			return resultPair;
		}


		/// <summary>
		/// 求远端端点。
		/// </summary>
		/// <param name="line1"></param>
		/// <param name="line2"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Pair<XYZ, XYZ> GetFarEndPointPair(Autodesk.Revit.DB.Line line1, Autodesk.Revit.DB.Line line2)
		{

			#region 参数检查


			line1.AssertNotNull("line1");
			line2.AssertNotNull("line2");


			#endregion

			Pair<XYZ, XYZ> resultPair = new Pair<XYZ, XYZ>();

			XYZ line1Pnt1 = line1.GetEndPoint(0);
			XYZ line1Pnt2 = line1.GetEndPoint(1);
			XYZ line2Pnt1 = line2.GetEndPoint(0);
			XYZ line2Pnt2 = line2.GetEndPoint(1);
			XYZ[] line1Pnts = { line1Pnt1, line1Pnt2 };
			XYZ[] line2Pnts = { line2Pnt1, line2Pnt2 };


			// max starts at 0 and GreaterOrEqual also accepts ties, so a pair is set even when all
			// four distances are 0, and the last of equal maxima wins.
			double max = default(double);

			foreach (var 线1端点 in line1Pnts)
				foreach (var 线2端点 in line2Pnts)
				{
					double d = 线1端点.DistanceTo(线2端点);

					if (d.GreaterOrEqual(max))
					{
						resultPair.First = 线1端点;
						resultPair.Second = 线2端点;
						max = d;
					}

				}

			return resultPair;
		}


		/// <summary>
		/// 获得一个确定的方向向量（可以是相反向量）直线的方向由调用者控制。
		/// </summary>
		/// <param name="line"></param>
		/// <param name="point"></param>
		/// <param name="inverted"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static XYZ GetDirectionReferPoint(Autodesk.Revit.DB.Line line, XYZ point, bool inverted = false)
		{

			#region 参数

			line.AssertNotNull("line");
			point.AssertNotNull("point");

			// An unbound line has no endpoints to compare, so NotBoundLineException is thrown.
			if (!line.IsBound)
			{
				throw new NotBoundLineException("line");
			}
			#endregion


			XYZ p1 = line.GetEndPoint(0);
			XYZ p2 = line.GetEndPoint(1);

			double dist1 = p1.DistanceTo(point);
			double dist2 = p2.DistanceTo(point);

			// The result runs from the endpoint nearer point to the farther one and has the line's
			// length, not unit length: (0,0,0)-(4,0,0) with point (-1,0,0) gives (4,0,0); equal
			// distances fall to p1 - p2.
			XYZ result = dist1 < dist2 ? p2 - p1 : p1 - p2;

			// inverted flips the vector to point toward the nearer end.
			if (!inverted) return result;

			return -result;
		}

		/// <summary>
		/// 求 line(有界或无界) 的方向和向量方向关系，当二者垂直时方向向量为 null。
		/// </summary>
		/// <param name="line"></param>
		/// <param name="vector"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static XYZ GetDirectionByVector(Autodesk.Revit.DB.Line line, XYZ vector)
		{

			line.AssertNotNull("line");
			vector.AssertNotZeroVector("vector");

			// AngleTo gives 0..π, which the branches split into right, acute, obtuse and straight;
			// only an angle matching none of the AngleUtils tests reaches the ArgumentException.
			double angle = line.Direction.AngleTo(vector);

			if (AngleUtils.IsRightAngle(angle, Constants.AngleTolerance))
			{
				// A vector at right angles gives no side to prefer, so null; acute returns
				// Direction, and obtuse or straight returns its negation.
				return null;
			}
			else if (AngleUtils.IsAcuteAngle(angle, Constants.AngleTolerance))
			{
				return line.Direction;
			}
			else if (AngleUtils.IsObtuseAngle(angle, Constants.AngleTolerance))
			{
				return -line.Direction;
			}
			else if (angle.AlmostEquals(Math.PI, Constants.AngleTolerance))
			{

				return -line.Direction;
			}

			throw new System.ArgumentException();
		}


		/// <summary>
		/// 获得指向向量方向的端点。
		/// </summary>
		/// <param name="line"></param>
		/// <param name="direction"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static XYZ GetEndPointByDirection(Autodesk.Revit.DB.Line line, XYZ direction)
		{

			line.AssertBound("line");
			direction.AssertNotZeroVector("direction");

			XYZ originPnt = line.GetEndPoint(0);
			XYZ endPnt = line.GetEndPoint(1);
			// An acute angle to direction picks the end point, and an obtuse or straight one picks
			// the start: segment (0,0,0)-(10,0,0) with direction (-1,1,0), at 135°, returns the
			// start.
			XYZ direction1 = endPnt - originPnt;

			double angle = direction1.AngleTo(direction);

			if (AngleUtils.IsRightAngle(angle, Constants.AngleTolerance))
			{
				return null;
			}
			else if (AngleUtils.IsAcuteAngle(angle, Constants.AngleTolerance))
			{
				return endPnt;
			}
			else if (AngleUtils.IsObtuseAngle(angle, Constants.AngleTolerance))
			{
				return originPnt;
			}
			else if (angle.AlmostEquals(Math.PI, Constants.AngleTolerance))
			{
				return originPnt;
			}

			// The exception reports the angle in degrees with two decimals, against the range 0 to
			// 180.
			throw ExceptionHelper.ArgumentOutOfRange("angle", angle.RadToDeg().ToString("f2") + "度", "0度", "180度");
		}


		/// <summary>
		/// Angle between the two lines, restricted to pi/2, i.e. the two directions are treated as bi-directional.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double AngleTo(Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.Line other)
		{
			line.AssertNotNull("line");
			other.AssertNotNull("other");

			// AcuteAngleTo folds the directions so that reversed lines read as parallel, keeping
			// the result within 0..π/2.
			return line.Direction.AcuteAngleTo(other.Direction);
		}

		/// <summary>
		/// 直线和平面之间的夹角。
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double AngleTo(Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.Plane plane)
		{

			#region 参数检查


			line.AssertNotNull("line");
			plane.AssertNotNull("plane");

			#endregion


			var angle = line.Direction.AngleTo(plane.Normal);  // 直线的方向和平面法向量之间的夹角。

			// The angle to the normal is folded to at most π/2 so either side of the plane gives
			// the same answer: 120° folds to 60°, giving 30°; a line in the plane gives 0, and one
			// along the normal gives π/2.
			var angleBetweenLineAndNormal = AngleUtils.IsObtuseAngle(angle, Constants.AngleTolerance) ? Math.PI - angle : angle;

			return Math.PI / 2 - angleBetweenLineAndNormal;
		}


		/// <summary>
		/// 直线和平面的夹角：取直线方向与平面法向量夹角中较小者，用 90° 减去该角。
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double AngleTo(Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.PlanarFace face)
		{

			#region 参数检查


			line.AssertNotNull("line");
			face.AssertNotNull("face");


			#endregion


			// This is the same computation as the Plane overload using FaceNormal, so the face's
			// outline plays no part.
			var angle = line.Direction.AngleTo(face.FaceNormal);  // 直线的方向和平面法向量之间的夹角。

			var angleBetweenLineAndNormal = AngleUtils.IsObtuseAngle(angle, Constants.AngleTolerance) ? Math.PI - angle : angle;

			return Math.PI / 2 - angleBetweenLineAndNormal;
		}


		/// <summary>
		/// 获得相反的直线。
		/// 注：无界直线应改变方向向量。
		/// </summary>
		/// <param name="line"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Autodesk.Revit.DB.Line GetReversed(Autodesk.Revit.DB.Line line)
		{

			line.AssertNotNull("line");

			if (!line.IsBound)
			{
				// An unbound line has no endpoints to swap, so the same origin is kept with the
				// direction negated.
				return Autodesk.Revit.DB.Line.CreateUnbound(line.Origin, -line.Direction);
			}

			// Swapping the endpoints makes the old end the new start, which flips Direction.
			return Autodesk.Revit.DB.Line.CreateBound(line.GetEndPoint(1), line.GetEndPoint(0));
		}



		#region 距离


		/// <summary>
		/// 求无界直线之间最短距离。
		/// 
		/// 两条直线平行时，取另一直线上一点到这条直线的距离。
		/// </summary>
		/// <param name="line1"></param>
		/// <param name="line2"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double UnboundDistance(Autodesk.Revit.DB.Line line1, Autodesk.Revit.DB.Line line2)
		{

			#region 参数


			line1.AssertNotNull("line1");
			line2.AssertNotNull("line2");

			#endregion

			XYZ p1 = line1.GetEndPoint(0);
			XYZ p2 = line2.GetEndPoint(0);

			// The cross product of the directions points along the common perpendicular: the X
			// axis and a line along Y through (0,0,1) give cross (0,0,1), p2-p1 (0,0,1) and
			// distance 1.
			XYZ crossProductOfTwoDirections = line1.Direction.CrossProduct(line2.Direction);

			// With unit directions this length is the sine of the angle between the lines, so near
			// zero means parallel within Constants.Epsilon.
			double crossProductLength = crossProductOfTwoDirections.GetLength();


			// 平行时叉乘为 0，直接返回另一直线上一点到这条线的距离。
			if (crossProductLength.IsAlmostZero(Constants.Epsilon))
			{
				return Autodesk.Revit.DB.Line.CreateUnbound(line1.GetEndPoint(0), line1.Direction).Distance(line2.GetEndPoint(0));
			}

			// 两点连线在公垂线方向上的投影长度即为距离。
			return Math.Abs(crossProductOfTwoDirections.DotProduct(p2 - p1) / crossProductLength);
		}


		/// <summary>
		/// 求两条有界线的最短距离。
		/// </summary>
		/// <param name="line1"></param>
		/// <param name="line2"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double BoundDistance(Autodesk.Revit.DB.Line line1, Autodesk.Revit.DB.Line line2)
		{

			line1.AssertBound("line1");
			line2.AssertBound("line2");

			// The closest points of the infinite lines decide the case; null means parallel within
			// Constants.AngleTolerance.
			RPair<XYZ, XYZ> overlapped = GetOverlappedPoints(line1, line2, Constants.AngleTolerance);

			if (overlapped == null)   // 平行
			{
				// For parallel segments, projecting line2 onto line1 shows whether their spans
				// overlap along the line.
				BoundLineProjectionResult result = line1.GetProjectResult(line2);

				// 一共两种情况。
				if (!result.PointsOnBoundLine.IsAllNull())
				{
					// 存在投影重叠部分，按平行线距离计算。
					return line1.ParallelDistance(line2);
				}
				else
				{
					// 相离的平行线段，取端点之间的最小距离。

					XYZ pLine2Pnt1 = line2.GetEndPoint(0);
					// Disjoint parallel segments: line1's end nearest the foot of line2's start is
					// taken, and the shorter of its distances to line2's two ends is returned.
					XYZ pLine2Pnt2 = line2.GetEndPoint(1);

					XYZ proj1 = line1.UnboundProject(pLine2Pnt1);
					XYZ pCloseToProject1 = line1.GetCloserEndPointToPoint(proj1);

					double dis001 = pCloseToProject1.DistanceTo(pLine2Pnt1);
					double dis002 = pCloseToProject1.DistanceTo(pLine2Pnt2);

					return Math.Min(dis001, dis002);
				}
			}
			else
			{

				// For crossing or skew lines the closest points are the answer only when both lie
				// on their segments; otherwise one or both are moved to segment ends.
				RPair<XYZ, XYZ> intersection = overlapped;

				// 情况 2：两个最近点都落在线段上。
				if (line1.Contains(intersection.First) && line2.Contains(intersection.Second))
				{

					return intersection.First.DistanceTo(intersection.Second);
				}

				// 情况 3：只有一个最近点落在线段上。
				else if (line1.Contains(intersection.First))
				{
					// 靠近端点
					XYZ closerEndToSecond = line2.GetCloserEndPointToPoint(intersection.Second);
					// Only line1 holds its closest point, so line2's end nearest its own closest
					// point is measured to line1 if its foot lands on line1, else to line1's
					// nearer end.
					XYZ project1OnLine1 = line1.UnboundProject(closerEndToSecond);
					if (line1.Contains(project1OnLine1))
					{
						return closerEndToSecond.DistanceTo(line1);
					}
					else
					{
						XYZ closerEndPoint = line1.GetCloserEndPointToPoint(project1OnLine1);
						return closerEndToSecond.DistanceTo(closerEndPoint);
					}
				}
				else if (line2.Contains(intersection.Second))
				{
					// This is the mirror case: line1's end nearest its closest point is measured
					// against line2 in the same way.
					XYZ closerEnd = line1.GetCloserEndPointToPoint(intersection.First);
					XYZ project2OnLine2 = line2.UnboundProject(closerEnd);
					if (line2.Contains(project2OnLine2))
					{
						return closerEnd.DistanceTo(line2);
					}
					else
					{
						XYZ closerEnd2OnLine2 = line2.GetCloserEndPointToPoint(project2OnLine2);
						return closerEnd.DistanceTo(closerEnd2OnLine2);
					}
				}

				// 情况 4：两个最近点都不在线段上，用相邻近的端点代替。
				else
				{
					// Neither closest point lies on its segment: line2's nearer end is tried
					// against line1 first, then line1's nearer end against line2, each accepted
					// when its foot lands on the other segment.
					int closePointIndexOnLine2 = line2.GetCloserEndToPoint(intersection.Second);
					XYZ closePointOnLine2 = line2.GetEndPoint(closePointIndexOnLine2);
					XYZ projectOnLine1 = line1.UnboundProject(closePointOnLine2);
					if (line1.Contains(projectOnLine1))
					{
						return line1.Distance(closePointOnLine2);
					}

					int closePointIndexOnLine1 = line1.GetCloserEndToPoint(intersection.First);
					XYZ closePointOnLine1 = line1.GetEndPoint(closePointIndexOnLine1);
					XYZ projectOnLine2 = line2.UnboundProject(closePointOnLine1);
					if (line2.Contains(projectOnLine2))
					{
						return line2.Distance(closePointOnLine1);
					}

					// 另一端的端点
					int anotherEndPointIndexOnLine1 = 1 - closePointIndexOnLine1;
					// If projectOnLine1 is nearer line1's other end, line2's chosen end is
					// measured to that other end instead.
					XYZ anotherEndPointOnLine1 = line1.GetEndPoint(anotherEndPointIndexOnLine1);
					int closestPointIndexOnLine1ByProject = line1.GetCloserEndToPoint(projectOnLine1);

					if (closestPointIndexOnLine1ByProject != closePointIndexOnLine1)
					{
						return closePointOnLine2.DistanceTo(anotherEndPointOnLine1);
					}

					// The same test runs from line2's side; if neither applies, the two chosen
					// ends give the distance.
					int anotherEndPointIndexOnLine2 = 1 - closePointIndexOnLine2;
					XYZ anotherEndPointOnLine2 = line2.GetEndPoint(anotherEndPointIndexOnLine2);
					int closestPointIndexOnLine2ByProject = line2.GetCloserEndToPoint(projectOnLine2);

					if (closestPointIndexOnLine2ByProject != closePointIndexOnLine2)
					{
						return closePointOnLine1.DistanceTo(anotherEndPointOnLine2);
					}

					return closePointOnLine1.DistanceTo(closePointOnLine2);
				}
			}
		}

		/// <summary>
		/// 求线段距离。
		/// </summary>
		/// <param name="line1"></param>
		/// <param name="line2"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double Distance(Autodesk.Revit.DB.Line line1, Autodesk.Revit.DB.Line line2)
		{

			#region 参数检查


			line1.AssertNotNull("line1");
			line2.AssertNotNull("line2");

			#endregion


			// The branches cover all four combinations of boundedness, and a mixed pair always
			// passes the unbound line first to UnboundToBoundDistance.
			if (line1.IsBound && line2.IsBound)
			{
				return BoundDistance(line1, line2);

			}
			else if (!line1.IsBound && !line2.IsBound)
			{
				return UnboundDistance(line1, line2);
			}
			else if (!line1.IsBound)
			{
				return UnboundToBoundDistance(line1, line2);
			}
			else if (!line2.IsBound)
			{
				return UnboundToBoundDistance(line2, line1);
			}

			return double.NaN;
		}

		/// <summary>
		/// Distance from an infinite line to a segment, found from the infinite lines' closest
		/// points and clamped to the segment's nearer end when needed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static double UnboundToBoundDistance(Autodesk.Revit.DB.Line unboundLine, Autodesk.Revit.DB.Line boundLine)
		{

			#region 参数检查

			unboundLine.AssertUnbound("unboundLine");
			boundLine.AssertBound("boundLine");
			#endregion

			// When the lines are parallel every point of the segment is equally far away, so the
			// segment's origin is measured to the unbound line.
			if (unboundLine.IsParallelTo(boundLine))
			{
				return boundLine.Origin.DistanceTo(unboundLine);
			}


			RPair<XYZ, XYZ> overlappedPoints = GetOverlappedPoints(
				unboundLine,
				boundLine,
				Constants.AngleTolerance
			);

			XYZ overlappedPointOnBoundLine = overlappedPoints.Second;

			// If the closest point lies inside the segment, the distance between the two closest
			// points is exact.
			if (boundLine.Contains(overlappedPointOnBoundLine))
			{
				return overlappedPoints.First.DistanceTo(overlappedPointOnBoundLine);
			}
			else
			{
				// Otherwise the segment end nearest the off-segment closest point is measured to
				// the unbound line.
				XYZ otherUsefulPoint = boundLine.GetCloserEndPointToPoint(overlappedPointOnBoundLine);  // 离最近点较近的端点。

				double dis = otherUsefulPoint.DistanceTo(unboundLine);

				return dis;
			}
		}

		#endregion

		#region 延伸

		/// <summary>
		/// 延伸线段到点在直线上的投影。
		/// </summary>
		/// <param name="line"></param>
		/// <param name="point"></param>
		/// <param name="endPoint"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Autodesk.Revit.DB.Line ExtendLineToPoint(Autodesk.Revit.DB.Line line, XYZ point, out int endPoint)
		{

			line.AssertBound("line");
			point.AssertNotNull("point");

			// The point is replaced by its foot on the line's infinite extension.
			XYZ footPnt = point.UnboundProject(line);

			// endPoint is set before the containment check, so it reports the nearer end's index
			// even when the line comes back unchanged.
			endPoint = line.GetCloserEndToPoint(footPnt);
			// 直线已经包含该点了。
			if (line.Contains(footPnt))
			{
				// A foot already on the segment returns the same line instance, not a copy.
				return line;
			}

			// The nearer end moves to the foot: (0,0,0)-(10,0,0) with point (13,4,0) gives foot
			// (13,0,0), endPoint 1 and (0,0,0)-(13,0,0); point (-2,1,0) gives endPoint 0 and
			// (-2,0,0)-(10,0,0).
			if (endPoint == 0)
			{
				return Autodesk.Revit.DB.Line.CreateBound(footPnt, line.GetEndPoint(1));
			}
			else
			{
				return Autodesk.Revit.DB.Line.CreateBound(line.GetEndPoint(0), footPnt);
			}

		}



		/// <summary>
		/// 延伸直线。
		/// 
		/// 在线段的终点一侧延长一定的距离，应用于有界直线。
		/// 
		/// 保留方向。
		/// </summary>
		/// <param name="line">线段。</param>
		/// <param name="extend">线段延长长度。</param>
		/// <returns>延长了的线段。</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Autodesk.Revit.DB.Line Extend(Autodesk.Revit.DB.Line line, double extend)
		{

			#region 参数检查


			line.AssertBound("line");

			// A negative extend shortens the line; extend equal to minus the length within
			// Constants.ShortCurveTolerance, such as length 10 with extend -10, would collapse it
			// to a point, so it throws.
			if (line.Length.AlmostEquals(-extend, Constants.ShortCurveTolerance))
			{
				throw new InvalidOperationException("线段扩展后两端点重叠。");
			}

			#endregion


			XYZ oriPoint = line.GetEndPoint(0);
			XYZ endPoint = line.GetEndPoint(1);
			// The start point is kept, and only the end is replaced by XyzPointUtils.Extend's
			// result.
			XYZ toPoint = XyzPointUtils.Extend(oriPoint, endPoint, extend);

			// 根据端点创建新的线段。
			return Autodesk.Revit.DB.Line.CreateBound(oriPoint, toPoint);
		}

		/// <summary>
		/// 符号记忆同上。
		/// https://www.revitapidocs.com/2020.1/2dcbade9-bf38-53e5-d931-20b61d0c66bd.htm
		/// </summary>
		/// <param name="line"></param>
		/// <param name="extend1"></param>
		/// <param name="extend2"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Autodesk.Revit.DB.Line Extend(Autodesk.Revit.DB.Line line, double extend1, double extend2)
		{

			#region 参数检查

			line.AssertBound("line");

			// A combined change extend1 + extend2 equal to minus the length would leave coincident
			// endpoints, e.g. length 10 with -4 and -6, so it throws.
			if (line.Length.AlmostEquals(-(extend1 + extend2), Constants.ShortCurveTolerance))
			{
				throw new InvalidOperationException("线段扩展后两端点重叠。");
			}

			#endregion

			XYZ oriPoint = line.GetEndPoint(0);
			XYZ endPoint = line.GetEndPoint(1);

			// Both new endpoints come from XyzPointUtils.Extend and form the result in start-end
			// order.
			Pair<XYZ, XYZ> resultPair = XyzPointUtils.Extend(oriPoint, endPoint, extend1, extend2);

			return Autodesk.Revit.DB.Line.CreateBound(resultPair.First, resultPair.Second);
		}



		#endregion
		#region Revit 函数 。


		/// <summary>
		/// 以原点和给定向量创建无界直线。
		/// </summary>
		/// <param name="vector"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Autodesk.Revit.DB.Line CreateUnboundLineByVector(XYZ vector)
		{

			#region 参数检查

			vector.AssertNotNull("vector");

			#endregion

			// The line passes through the world origin with vector as its direction; only null is
			// rejected here, not a zero vector.
			return Autodesk.Revit.DB.Line.CreateUnbound(XYZ.Zero, vector);
		}



		#endregion

		#endregion
	}

}
