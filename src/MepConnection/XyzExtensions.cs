/*
 * Vector helpers. IsValidVector treats null and zero-length vectors as invalid.
 * MinAngleToSurveyAxis measures how close a non-zero vector lies to the X, Y or Z basis axis: it
 * folds each axis angle into the range 0..π/2 and takes the smallest, with GetAngle doing the
 * folding so that opposite directions count as aligned.
 */
namespace MepConnection
{
    using System;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using Autodesk.Revit.DB;

    using RevitCommon;
    using Common;

    internal static class XyzExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        internal static bool IsValidVector(this XYZ vec)
        {
            return vec != null && !vec.IsZeroLength();
        }

        /// <summary>
        /// return the small angle from XYZVector to Axis
        /// </summary>
        /// <param name="vector"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double MinAngleToSurveyAxis(this XYZ vector)
        {
            vector.AssertNotZeroVector(nameof(vector));

            // Example: (1,1,0) is π/4 from X, π/4 from Y and π/2 from Z, so the result is π/4.
            double x = GetAngle(vector, XYZ.BasisX);
            double y = GetAngle(vector, XYZ.BasisY);
            double z = GetAngle(vector, XYZ.BasisZ);

            return new[] { x, y, z }.Min();
        }

        /// <summary>
        /// not exactly angle !!!!
        /// ===> the minmal one of (angle, pi - angle)
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static double GetAngle(XYZ a, XYZ b)
        {
            b.AssertNotZeroVector("axis");

            var result = a.AngleTo(b);

            if (result.GreaterThan(Math.PI))
            {
                result = result - Math.PI;
            }
            else if (result.AlmostEquals(Math.PI))
            {
                result = 0;
            }

            // Angles above π/2 are mirrored: 3π/4 becomes π/4. As a result, a vector and its
            // negation give the same value against any axis.
            if (result.GreaterThan(Math.PI * 0.5))
            {
                result = Math.PI - result;
            }
            else if (result.AlmostEquals(Math.PI * 0.5))
            {
                result = Math.PI * 0.5;
            }
            return result;
        }
    }
}
