/*
 * Static geometry helpers for Revit curves: end-point tests and lookups, point containment on the
 * bound or unbound curve, translation, curve-to-curve distance and parameter sampling. Most public
 * methods validate their arguments first, then query the Revit API. Where the API throws Revit's
 * InvalidOperationException with a recognised message, the code rethrows a more specific exception
 * carrying the context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;
using JetBrains.Annotations;
using InvalidOperationException = Autodesk.Revit.Exceptions.InvalidOperationException;

namespace RevitCommon
{
    [PublicAPI]
    public static class CurveUtils
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsEndPoint(Curve curve, XYZ point, double tolerance)
        {
            curve.AssertNotNull("curve");
            point.AssertNotNull("point");

            // An unbound curve has no end points, so it can never match.
            if (curve.IsBound)
            {
                XYZ curveStart = curve.GetEndPoint(0);
                if (point.AlmostEqual(curveStart, tolerance))
                {
                    return true;
                }

                XYZ curveEnd = curve.GetEndPoint(1);
                return point.AlmostEqual(curveEnd, tolerance);
            }
            return false;
        }

        /// <summary>
        ///     判断点是否在曲线内。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Contains(Curve curve, XYZ point, double tolerance)
        {
            curve.AssertNotNull("curve");
            point.AssertNotNull("point");

            try
            {
                // Containment means the curve's distance to the point is zero within the
                // tolerance.
                return curve.Distance(point).IsAlmostZero(tolerance);
            }
            catch (InvalidOperationException ex) when (ex.Message.OrdinalEquals("Unable to calculate the requested distance"))
            {
                // Only the message that matches exactly is wrapped, together with the curve and
                // the point as a Point object; any other Revit exception propagates unchanged.
                throw new GeometryObjectException(ex.Message, ex, curve, Point.Create(point));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool UnboundContains(Curve curve, XYZ point, double tolerance)
        {
            curve.AssertNotNull("curve");
            point.AssertNotNull("point");

            Curve unboundCurve = curve;
            if (curve.IsBound)
            {
                // The curve is cloned before MakeUnbound so the caller's curve keeps its bounds.
                unboundCurve = curve.Clone();
                unboundCurve.MakeUnbound();
            }
            return unboundCurve.Distance(point).IsAlmostZero(tolerance);
        }

        /// <summary>
        ///     求给定点离最近的端点。
        /// </summary>
        /// <param name="curve">给定的曲线。</param>
        /// <param name="point">给定的点。</param>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="curve" /> 或 <paramref name="point" /> 是 <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     <paramref name="curve" /> 无界。
        /// </exception>
        /// <remarks>
        ///     如果给定点位于曲线的正中间，则返回 <c>null</c>。
        /// </remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CanBeNull]
        public static XYZ GetNearEndPointTo(Curve curve, XYZ point)
        {
            curve.AssertNotNull("curve");
            point.AssertNotNull("point");

            if (!curve.IsBound)
            {
                throw new ArgumentException("curve");
            }

            XYZ start = curve.GetEndPoint(0);
            XYZ end = curve.GetEndPoint(1);

            double disToStart = start.DistanceTo(point);
            double disToEnd = end.DistanceTo(point);

            // The tie test is exact equality, so the point must be exactly as far from both ends
            // to get null.
            if (disToStart.Equals(disToEnd))
            {
                return null;
            }
            return disToStart.LessThan(disToEnd)
                ? start
                : end;
        }

        /// <summary>
        ///     求给定点离最远的端点。
        /// </summary>
        /// <param name="curve">给定的曲线。</param>
        /// <param name="point">给定的点。</param>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="curve" /> 或 <paramref name="point" /> 是 <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     <paramref name="curve" /> 无界。
        /// </exception>
        /// <remarks>
        ///     如果给定点位于曲线的正中间，则返回 <c>null</c>。
        /// </remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CanBeNull]
        public static XYZ GetFarEndPointTo(Curve curve, XYZ point)
        {
            curve.AssertNotNull("curve");
            point.AssertNotNull("point");

            if (!curve.IsBound)
            {
                throw new ArgumentException("curve");
            }

            XYZ start = curve.GetEndPoint(0);
            XYZ end = curve.GetEndPoint(1);

            double disToStart = start.DistanceTo(point);
            double disToEnd = end.DistanceTo(point);

            if (disToStart.Equals(disToEnd))
            {
                return null;
            }
            return disToStart.LessThan(disToEnd)
                ? end
                : start;
        }

        /// <summary>
        ///     平移曲线。
        /// </summary>
        /// <param name="curve">要移动的曲线。</param>
        /// <param name="vector">要移动的距离和方向。</param>
        /// <exception cref="ArgumentNullException"><paramref name="curve" /> 或 <paramref name="vector" /> 是 <c>null</c>.</exception>
        /// <returns>返回移动后的曲线。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [NotNull]
        public static Curve Offset(Curve curve, XYZ vector)
        {
            curve.AssertNotNull("curve");
            vector.AssertNotNull("vector");

            var trf = Transform.CreateTranslation(vector);

            return curve.CreateTransformed(trf);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetCloserEndToPoint(Curve curve, XYZ point)
        {
            // Unlike GetNearEndPointTo, this never returns a null-like result: a tie goes to the
            // start (0), and neither argument is checked for null.
            return curve.GetEndPoint(0).DistanceTo(point) <= curve.GetEndPoint(1).DistanceTo(point)
                ? 0
                : 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetCloserEndPointToPoint(Curve curve, XYZ point)
        {
            XYZ start = curve.GetEndPoint(0);
            XYZ end = curve.GetEndPoint(1);
            return start.DistanceTo(point) <= end.DistanceTo(point)
                ? start
                : end;
        }

        /// <summary>
        ///     求曲线之间的最近距离。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double Distance(Curve curve1, Curve curve2)
        {
            curve1.AssertNotNull("curve1");
            curve2.AssertNotNull("curve2");

            try
            {
                IList<ClosestPointsPairBetweenTwoCurves> result = new List<ClosestPointsPairBetweenTwoCurves>();
                // Each curve's IsBound flag is passed as its bound setting, so an unbound curve is
                // measured as infinite; only the distance of the first returned pair is used.
                curve1.ComputeClosestPoints(curve2, curve1.IsBound, curve2.IsBound, false, out result);
                if (result != null && result.Count > 0)
                {
                    return result.First().Distance;
                }
                // An empty result becomes the System exception, not the Revit one caught below, so
                // it passes through that handler.
                throw new System.InvalidOperationException("API方法 ComputeClosestPoints 没有求出结果。");
            }
            catch (InvalidOperationException ex) when (ex.Message.Contains("parallel") && ex.Message.Contains("concentric"))
            {
                // The caught message names both cases, so the curve types choose which: two lines
                // give ParallelException, anything else ConcentricException.
                if (curve1 is Line && curve2 is Line)
                {
                    throw new ParallelException(ex, "两条平行直线不能求出距离最短的一对点。");
                }
                throw new ConcentricException(ex, "两条同心圆弧曲线不能求出距离最短的一对点。");
            }
        }

        /// <summary>
        /// 获取曲线上的离散点。不适用于无界的曲线。
        /// </summary>
        /// <param name="curve">曲线。不能为<c>null</c>。不能是无界的。</param>
        /// <param name="num">离散点数量。小于0 时取相反数，等于0时取 1，大于10000时为 10000。</param>
        /// <exception cref="ArgumentNullException"><paramref name="curve"/> 为空。</exception>
        /// <returns>曲线上的离散点。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [NotNull]
        internal static List<XYZ> GetParamPoints([NotNull] Curve curve, int num)
        {
            NaiveArgumentHelperExtensions.AssertBound(curve, "curve");

            // 参数校验
            const int _MIN = 1;
            const int _MAX = 10000;
            // Clamping examples: -5 becomes 5, 0 becomes 1, 20000 becomes 10000, so the step count
            // stays between 1 and 10000.
            if (num < 0) { num = -num; }
            if (num < _MIN) { num = _MIN; }
            else if (num > _MAX) { num = _MAX; }

            // 曲线参数化范围的起止值
            double start = curve.GetEndParameter(0);
            double end = curve.GetEndParameter(1);

            // 确定 t 的步长
            double deltaT = (end - start) / num;

            var lstPoints = new List<XYZ>();

            // 遍历曲线参数，求得一组离散的点
            double currentT = start;
            // The do-while always evaluates the start, then steps until the parameter passes the
            // end; with start 0, end 1 and num 4 it evaluates 0, 0.25, 0.5, 0.75 and 1, giving
            // five points.
            do
            {
                // Passing false makes Evaluate read currentT as a raw curve parameter, matching
                // the start and end parameters above.
                lstPoints.Add(curve.Evaluate(currentT, false));

                currentT += deltaT;
            }
            while (!currentT.GreaterThan(end));

            return lstPoints;
        }
    }
}
