/*
 * Adds extension-method syntax to Curve; all but one method forward to the static CurveUtils
 * methods of the same name, and the tolerance parameters default to Constants.Epsilon. GetNormal
 * is the only method computed here, returning the stored normal for arcs and ellipses and a
 * derived one for other curves.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;
using JetBrains.Annotations;

namespace RevitCommon
{
    public static class CurveExtensions
    {
        /// <summary>
        /// True only for a bound curve whose start or end lies within the tolerance of the point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsEndPoint(this Curve curve, XYZ point, double tolerance = Constants.Epsilon)
        {
            return CurveUtils.IsEndPoint(curve, point, tolerance);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Contains(this Curve curve, XYZ point, double tolerance = Constants.Epsilon)
        {
            return CurveUtils.Contains(curve, point, tolerance);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool UnboundContains(this Curve curve, XYZ point, double tolerance = Constants.Epsilon)
        {
            return CurveUtils.UnboundContains(curve, point, tolerance);
        }

        /// <summary>
        ///     判断给定点离最近的端点。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CanBeNull]
        public static XYZ GetNearEndPointTo(this Curve curve, XYZ point)
        {
            // Returns null when both ends are exactly equally far from the point; an unbound curve
            // throws.
            return CurveUtils.GetNearEndPointTo(curve, point);
        }

        /// <summary>
        ///     判断给定点离最远的端点。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CanBeNull]
        public static XYZ GetFarEndPointTo(this Curve curve, XYZ point)
        {
            return CurveUtils.GetFarEndPointTo(curve, point);
        }

        /// <summary>
        ///     平移曲线。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [NotNull]
        public static Curve Offset(this Curve curve, XYZ vector)
        {
            return CurveUtils.Offset(curve, vector);
        }

        /// <summary>
        /// Returns index 0 or 1 for use with GetEndPoint; a tie gives 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetCloserEndToPoint(this Curve curve, XYZ point)
        {
            return CurveUtils.GetCloserEndToPoint(curve, point);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [NotNull]
        public static XYZ GetCloserEndPointToPoint(this Curve curve, XYZ point)
        {
            return CurveUtils.GetCloserEndPointToPoint(curve, point);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double Distance(this Curve curve, Curve other)
        {
            return CurveUtils.Distance(curve, other);
        }

        /// <summary>
        /// The default of 100 steps samples the curve at 101 parameters, start and end included.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static List<XYZ> GetParamPoints(this Curve curve, int num = 100)
        {
            return CurveUtils.GetParamPoints(curve, num);
        }

        /// <summary>
        /// 获取包含曲线的平面的法向。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetNormal(this Curve curve)
        {
            // Arcs and ellipses carry their own plane; a straight curve takes the vertical plane
            // through it, or the XZ-like plane when it is vertical, as CreateSketchPlaneContainsLine does.
            if (curve is Arc arc) return arc.Normal;
            if (curve is Ellipse ellipse) return ellipse.Normal;
            // Direction runs from start to end, so the curve is expected to be bound.
            var dir = (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();
            // Example: direction (1,0,0) is not vertical and crossed with Z gives (0,-1,0); a
            // vertical direction (0,0,1) crossed with X gives (0,1,0).
            return dir.CrossProduct(dir.IsVertical() ? XYZ.BasisX : XYZ.BasisZ).Normalize();
        }
    }
}
