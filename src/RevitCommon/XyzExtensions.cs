/*
 * Extension-method wrappers that let callers write point.Method(...) on XYZ and UV values. Most
 * members make one call to XyzPointUtils, XyzVectorUtils, LineUtils or a Revit method, passing the
 * receiver first and the other arguments in order. AngleOnPlaneTo2 and Abs compute their results
 * here. TransformExt relies on AlmostEquals and Abs from this class.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Wintellect.PowerCollections;
using Common;

namespace RevitCommon
{
    public static class XyzExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static UV Clone(this UV point)
        {
            return XyzPointUtils.Clone(point);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EqualsTo(this UV point, UV other)
        {
            return XyzPointUtils.EqualsTo(point, other);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ SurveyFront(this XYZ vector)
        {
            return XyzVectorUtils.SurveyFront(vector);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ AverageCenter(this IEnumerable<XYZ> points)
        {
            return XyzPointUtils.AverageCenter(points);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ Clone(this XYZ point)
        {
            return XyzPointUtils.Clone(point);
        }

        /// <summary>
        /// Optional defaults such as Constants.Epsilon and Constants.AngleTolerance are
        /// compile-time constants copied into each call site. Changing one reaches a caller only
        /// after that caller is recompiled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int PointCompareTo(this XYZ point, XYZ other, double tolerance = Constants.Epsilon)
        {
            return XyzPointUtils.PointCompareTo(point, other, tolerance);
        }

        /// <summary>
        /// This overload takes an XYZ direction instead of a double tolerance, so a call with a
        /// numeric third argument picks the tolerance overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int PointCompareTo(this XYZ point, XYZ other, XYZ direction)
        {
            return XyzPointUtils.PointCompareTo(point, other, direction);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int VectorCompareTo(this XYZ vector, XYZ other, XYZ direction)
        {
            return XyzVectorUtils.VectorCompareTo(vector, other, direction);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int VectorComparePositiveTo(this XYZ vector, XYZ other)
        {
            return XyzVectorUtils.VectorComparePositiveTo(vector, other);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsHorizontal(this XYZ vector, double angleTolerance = Constants.AngleTolerance)
        {
            return XyzVectorUtils.IsHorizontal(vector, angleTolerance);
        }

        /// <summary>
        /// The parameter is spelled angleToler here, unlike the sibling methods, so a named
        /// argument must use this spelling.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsVertical(this XYZ vector, double angleToler = Constants.AngleTolerance)
        {
            return XyzVectorUtils.IsVertical(vector, angleToler);
        }

        /// <summary>
        /// TransformExt.EqualsTo passes Constants.Epsilon explicitly, which is the same value as
        /// this default.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool AlmostEquals(this XYZ point, XYZ other, double tolerance = Constants.Epsilon)
        {
            return XyzPointUtils.AlmostEqual(point, other, tolerance);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ PointMapToPlane(this XYZ point, Plane pln, XYZ rayDir)
        {
            return XyzPointUtils.PointMapToPlane(point, pln, rayDir);
        }

        /// <summary>
        /// The order is reversed: the curve's own Distance is called on this point, so a null curve
        /// throws NullReferenceException at this line.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double DistanceTo(this XYZ point, Curve curve)
        {
            return curve.Distance(point);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double DistanceOnVector(this XYZ point, XYZ other, XYZ projVecotr)
        {
            return XyzPointUtils.DistanceOnVector(point, other, projVecotr);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPerpendicularTo(this XYZ vector, XYZ other, double angleTolerance = Constants.AngleTolerance)
        {
            return XyzVectorUtils.IsPerpendicular(vector, other, angleTolerance);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsParallelTo(this XYZ vector, XYZ other, double angleTolerance = Constants.AngleTolerance)
        {
            return XyzVectorUtils.IsParallel(vector, other, angleTolerance);
        }

        /// <summary>
        /// This is overloaded on the second argument's type: an XYZ is checked against another
        /// vector, and a Plane against that plane, each through its own IsParallel overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsParallelTo(this XYZ vector, Plane pln, double angleTolerance = Constants.AngleTolerance)
        {
            return XyzVectorUtils.IsParallel(vector, pln, angleTolerance);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsSameDirectionAs(this XYZ vector, XYZ other, double angleTolerance = Constants.AngleTolerance)
        {
            return XyzVectorUtils.IsSameDirection(vector, other, angleTolerance);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsOppositeDirection(this XYZ vector, XYZ other, double angleTolerance = Constants.AngleTolerance)
        {
            return XyzVectorUtils.IsOppositeDirection(vector, other, angleTolerance);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double AngleOnPlaneTo2(this XYZ vector, XYZ other, XYZ axis)
        {
            // Revit's AngleOnPlaneTo returns a counterclockwise angle around axis from 0 to 2π;
            // the lines below fold it so that a turn the other way reads as negative.
            var angle = vector.AngleOnPlaneTo(other, axis);
            // Example: 3π/2 becomes 3π/2 - 2π = -π/2. π itself is not above π, so it comes back as
            // π rather than -π.
            if (angle.GreaterThan(Math.PI, Constants.Epsilon))
            {
                return angle - 2 * Math.PI;
            }
            return angle;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double AcuteAngleTo(this XYZ vector, XYZ other)
        {
            return XyzVectorUtils.AcuteAngleBetween(vector, other);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ RotateTo(this XYZ vector, XYZ target, double angle)
        {
            return XyzVectorUtils.RotateTo(vector, target, angle);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetSectionBasisX(this XYZ vector)
        {
            return XyzVectorUtils.GetSectionBasisX(vector);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetSectionBasisZ(this XYZ vector)
        {
            return XyzVectorUtils.GetSectionBasisZ(vector);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ Abs(this XYZ vector)
        {
            // Each component is made non-negative with no normalization, so the length is
            // unchanged. Example: (-1,2,-3) becomes (1,2,3). TransformExt.Abs applies this to each
            // basis vector.
            return new XYZ(Math.Abs(vector.X), Math.Abs(vector.Y), Math.Abs(vector.Z));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetBisector(this XYZ vector, XYZ other, double angleTolerance = Constants.AngleTolerance)
        {
            return XyzVectorUtils.GetBisector(vector, other, angleTolerance);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetCardanVector(this XYZ vectorOnAxis1, XYZ axis1, XYZ axis2, double angleTolerance = Constants.AngleTolerance)
        {
            return XyzVectorUtils.GetCardanVector(vectorOnAxis1, axis1, axis2, angleTolerance);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ ReferSelfRotation(this XYZ mainAxis, XYZ refAxis, XYZ refDir)
        {
            return XyzVectorUtils.ReferSelfRotation(mainAxis, refAxis, refDir);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ Project(this XYZ pnt, Plane pln)
        {
            return XyzPointUtils.PointProjectOnPlane(pnt, pln);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ VectorProject(this XYZ vector, Plane pln)
        {
            return XyzVectorUtils.VectorProjectToPlane(vector, pln);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ UnboundProject(this XYZ pnt, Line line)
        {
            return XyzPointUtils.ProjectToUnboundLine(pnt, line);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ ShortestVectorTo(this XYZ pnt, Line line)
        {
            return XyzPointUtils.ShortestVectorToLine(pnt, line);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double AngleFromPlane(this XYZ vector, Plane pln)
        {
            return XyzVectorUtils.AngleFromPlane(vector, pln);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Pair<XYZ, XYZ> ClosestFarthestPoints(this IEnumerable<XYZ> points, XYZ dir)
        {
            return XyzPointUtils.ClosestFarthestPoints(points, dir);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Line CreateUnboundLine(this XYZ vector)
        {
            return LineUtils.CreateUnboundLineByVector(vector);
        }
    }
}
