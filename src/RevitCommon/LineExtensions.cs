/*
 * Adds extension methods on Revit's Line so callers can write line.Method(...) for comparisons,
 * projections and relations between lines, points, planes and planar faces. Nearly every member is
 * a one-line forward to static helpers in LineUtils, XyzVectorUtils or XyzPointUtils, usually
 * passing the line first and the other arguments unchanged, so results, tolerances and failure
 * behaviour come from those helpers. GetMidpoint and BoundContains compute their results here from
 * the line's two end points. The class holds no state.
 */
using System;
using Common;

namespace RevitCommon {
    /// <summary>
    /// SurveyFront passes only line.Direction, so lines with the same direction give the same value
    /// whatever their position or length. UnboundProject and ShortestVectorFrom hand the point
    /// first and the line second to XyzPointUtils. GetMidpoint averages the two end points, so
    /// (0,0,0) and (4,2,0) give (2,1,0). InsideContains is BoundContains with includeEnds set to
    /// true, which is also BoundContains' default.
    /// </summary>
    public static class LineExtensions {
        #region comparision

        /// <summary>
        /// Both tolerances have defaults written here as literals rather than taken from Constants;
        /// callers that omit them get exactly these values forwarded to LineUtils.Equals.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool EqualsTo(
            this Autodesk.Revit.DB.Line line1,
            Autodesk.Revit.DB.Line line2,
            double angleTolerance = 0.0001745329251994328,
            double distTolerance = 1e-06)
            => LineUtils.Equals(line1, line2, angleTolerance, distTolerance);

        #endregion comparision

        #region transformation

        /// <summary>
        /// 获取一条无界直线
        /// </summary>
        /// <param name="line">平凡直线</param>
        /// <returns>如果是无界直线，返回原直线；否则返回它的无界版本（通过平移原直线获得，因此方向不变）</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Autodesk.Revit.DB.Line GetUnbound(this Autodesk.Revit.DB.Line line)
            => LineUtils.GetUnbound(line);

        /// <summary>
        /// 获取参照指定定位点的方向
        /// </summary>
        /// <param name="line">原直线</param>
        /// <param name="pnt">定位点</param>
        /// <param name="inverted">是否反向</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Autodesk.Revit.DB.XYZ GetDirectionReferPoint(
            this Autodesk.Revit.DB.Line line,
            Autodesk.Revit.DB.XYZ pnt,
            bool inverted = false)
            => LineUtils.GetDirectionReferPoint(line, pnt, inverted);

        /// <summary>
        /// 获取与指定的定位方向同向的方向
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Autodesk.Revit.DB.XYZ GetDirectionReferVector(
            this Autodesk.Revit.DB.Line line,
            Autodesk.Revit.DB.XYZ vector)
            => LineUtils.GetDirectionByVector(line, vector);

        #endregion transformation

        #region survery

        /// <summary>
        /// 获取方向敏感的象限查询值
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Autodesk.Revit.DB.XYZ SurveyFront(this Autodesk.Revit.DB.Line line)
            => XyzVectorUtils.SurveyFront(line.Direction);

        /// <summary>
        /// 获取与给定方向一致的端点
        /// </summary>
        /// <param name="line">无界线</param>
        /// <param name="direction">方向</param>
        /// <returns>若相同,返回(0),若相反,返回(1)</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Autodesk.Revit.DB.XYZ GetEndPointByDirection(
            this Autodesk.Revit.DB.Line line,
            Autodesk.Revit.DB.XYZ direction)
            => LineUtils.GetEndPointByDirection(line, direction);

        /// <summary>
        /// Line 与 this 之间的锐角
        /// </summary>
        /// <param name="line">this</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double AngleTo(this Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.Line other)
            => LineUtils.AngleTo(line, other);

        /// <summary>
        /// Which AngleTo runs is chosen at compile time from the static type of the second
        /// argument, so a PlanarFace held in a variable typed Face matches none of these overloads.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double AngleTo(this Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.Plane plane)
            => LineUtils.AngleTo(line, plane);

        /// <summary>
        /// The face is passed to LineUtils as it is, with no conversion to a Plane here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double AngleTo(this Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.PlanarFace face)
            => LineUtils.AngleTo(line, face);

        /// <summary>
        /// 获取中心点
        /// </summary>
        /// <param name="line">目标直线</param>
        /// <returns>返回中心点，如果失败则抛异常</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Autodesk.Revit.DB.XYZ GetMidpoint(this Autodesk.Revit.DB.Line line)
            => (line.GetEndPoint(0) + line.GetEndPoint(1)) / 2;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Autodesk.Revit.DB.Line GetReversed(this Autodesk.Revit.DB.Line line)
            => LineUtils.GetReversed(line);

        /// <summary>
        /// The line goes in as the first argument and other as the second, and the
        /// BoundLineProjectionResult is returned as LineUtils builds it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static BoundLineProjectionResult GetProjectResult(this Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.Line other)
            => LineUtils.GetProjectResult(line, other);

        /// <summary>
        /// 返回 line 与 other 的平行距离，如果不平行则返回-1
        /// </summary>
        /// <param name="line">目标直线</param>
        /// <param name="other">其他直线</param>
        /// <returns>返回平行直线间的距离，如果不平行则返回-1</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double ParallelDistance(this Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.Line other)
            => LineUtils.ParallelDistance(line, other);

        /// <summary>
        /// 判断两条直线是否在平行方向上重合
        /// </summary>
        /// <param name="line">this</param>
        /// <param name="other">另一个可被判断的图元</param>
        /// <param name="tolerance">容差值</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsParallelOverlapped(this Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.Line other, double tolerance)
            => LineUtils.IsParallelOverlapped(line, other, tolerance);

        /// <summary>
        /// 判断是否共线
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsCollinearTo(this Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.Line other, double tolerance = Constants.Epsilon)
            => LineUtils.IsCollinear(line, other, tolerance);

        /// <summary>
        /// Both lines are forwarded in order; handling of parallel or skew pairs belongs to
        /// LineUtils.GetCoplanarPlane.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Autodesk.Revit.DB.Plane GetCoplanarPlane(this Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.Line other)
            => LineUtils.GetCoplanarPlane(line, other);

        /// <summary>
        /// 获取两条直线的重合部分
        /// </summary>
        /// <param name="line">本直线</param>
        /// <param name="other">对比直线</param>
        /// <param name="angleTolerance">角度容差</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static RPair<Autodesk.Revit.DB.XYZ, Autodesk.Revit.DB.XYZ> GetOverlappedPoints(this Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.Line other,
            double angleTolerance = Constants.AngleTolerance)
            => LineUtils.GetOverlappedPoints(line, other, angleTolerance);

        #endregion survery

        #region relation

        /// <summary>
        /// 获取两条线的夹角平分面
        /// </summary>
        /// <param name="l1">线段1</param>
        /// <param name="l2">线段2</param>
        /// <param name="angleTolerance">角度容差，默认 0.1°</param>
        /// <returns>夹角平分面，当两条线段平行时，返回任一平行的平面，且在 XY 平面上的部分在两条线之间</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Autodesk.Revit.DB.Plane GetBisectorPlane(this Autodesk.Revit.DB.Line l1, Autodesk.Revit.DB.Line l2,
            double angleTolerance = Constants.AngleTolerance)
            => LineUtils.BisectorPlane(l1, l2, angleTolerance);

        /// <summary>
        /// 将此线段投影到给出的平面
        /// </summary>
        /// <param name="line">目标直线</param>
        /// <param name="pln">目标平面</param>
        /// <returns>投影后的线</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Autodesk.Revit.DB.Line Project(this Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.Plane pln)
            => LineUtils.LineProjectOnPlane(line, pln);

        /// <summary>
        /// 将该点投影到给定直线（需要是一条新的无界线）
        /// </summary>
        /// <param name="line">this</param>
        /// <param name="pnt">目标点</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Autodesk.Revit.DB.XYZ UnboundProject(this Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.XYZ pnt)
            => XyzPointUtils.ProjectToUnboundLine(pnt, line);

        /// <summary>
        /// 点是否在有界线段上（includeEnds 为 false 时不含两端点）
        /// </summary>
        /// <param name="line">有界线</param>
        /// <param name="pnt">目标点</param>
        /// <param name="includeEnds">端点是否算在线段上</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool BoundContains(this Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.XYZ pnt, bool includeEnds = true)
        {
            var p0 = line.GetEndPoint(0);
            var p1 = line.GetEndPoint(1);
            // IsAlmostEqualTo is called without a tolerance here, so Revit's default comparison
            // tolerance decides what counts as an endpoint. A point that close to either end
            // returns includeEnds directly and never reaches the parameter test below.
            if (p0.IsAlmostEqualTo(pnt) || p1.IsAlmostEqualTo(pnt))
                return includeEnds;
            // The point must lie on the unbound line and strictly between the two ends.
            var v = p1 - p0;
            // t is the parameter of pnt's perpendicular foot along p0→p1, with 0 at p0 and 1 at
            // p1. Example: p0 (0,0,0), p1 (10,0,0) and pnt (4,0,0) give v (10,0,0) and t = 40 /
            // 100 = 0.4; pnt (12,0,0) gives t = 1.2.
            var t = (pnt - p0).DotProduct(v) / v.DotProduct(v);
            // Both conditions must hold. For the segment above, pnt (4,0,0) has foot (4,0,0) and
            // yields true; pnt (4,3,0) still has t = 0.4, but its foot (4,0,0) differs from it, so
            // the result is false; pnt (12,0,0) fails the t bound. If t is NaN, both bound
            // comparisons are false and so is the result.
            return t > 0 && t < 1 && (p0 + v * t).IsAlmostEqualTo(pnt);
        }

        /// <summary>
        /// 点是否在有界线段上（含两端点）
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool InsideContains(this Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.XYZ pnt)
            => BoundContains(line, pnt, true);

        /// <summary>
        /// 该点到直线的最短向量
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Autodesk.Revit.DB.XYZ ShortestVectorFrom(this Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.XYZ pnt)
            => XyzPointUtils.ShortestVectorToLine(pnt, line);

        /// <summary>
        /// line 是否与当前直线平行
        /// </summary>
        /// <param name="line">this</param>
        /// <param name="other">判断平行的直线</param>
        /// <param name="angleTolerance">角度余量，默认 0.1°</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsParallelTo(
            this Autodesk.Revit.DB.Line line,
            Autodesk.Revit.DB.Line other,
            double angleTolerance = Constants.AngleTolerance)
            => LineUtils.IsParallel(line, other, angleTolerance);

        /// <summary>
        /// The Plane overload takes its default angle tolerance from Constants.AngleTolerance, as
        /// the Line overload does.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsParallelTo(
            this Autodesk.Revit.DB.Line line,
            Autodesk.Revit.DB.Plane pln,
            double angleTolerance = Constants.AngleTolerance)
            => LineUtils.IsParallel(line, pln, angleTolerance);

        /// <summary>
        /// Unlike the neighbouring relation tests, this one takes no tolerance and passes only the
        /// two lines.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsCoplanarTo(this Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.Line other)
            => LineUtils.IsCoplanar(line, other);

        /// <summary>
        /// Takes the same kind of defaulted angle tolerance as IsParallelTo and forwards it
        /// unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsPerpendicularTo(
            this Autodesk.Revit.DB.Line line,
            Autodesk.Revit.DB.Line other,
            double angleTolerance = Constants.AngleTolerance)
            => LineUtils.IsPerpendicular(line, other, angleTolerance);

        /// <summary>
        /// The distance tolerance is fixed at Constants.Epsilon, so callers cannot pass their own,
        /// unlike IsCollinearTo, which defaults to the same constant but accepts another.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsOver(this Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.Line other)
            => LineUtils.IsOver(line, other, Constants.Epsilon);

        /// <summary>
        /// Obsolete is set without its error flag, so calls still compile, with a warning, and run
        /// LineUtils.IsL unchanged.
        /// </summary>
        [Obsolete("不宜放在底层工具中，可放在使用的代码模块里。")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsL(this Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.Line other)
            => LineUtils.IsL(line, other);

        /// <summary>
        /// Same as IsL: calls compile with a warning and forward to LineUtils.IsT.
        /// </summary>
        [Obsolete("不宜放在底层工具中，可放在使用的代码模块里。")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsT(this Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.Line other)
            => LineUtils.IsT(line, other);

        /// <summary>
        /// Calls compile with an obsolete warning and still forward to LineUtils.IsCross.
        /// </summary>
        [Obsolete("迁移")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsCross(this Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.Line other)
            => LineUtils.IsCross(line, other);

        #endregion relation
    }
}
