/*
 * Measures the angle between a direction and each basis axis of a transform, then picks one axis
 * from those angles. GetAxisAngles checks its inputs and removes duplicate axes, using Z, Y, X
 * when none are given. It returns each axis paired with its AngleTo result passed through
 * ToAcute0. AxisClosetToVector and AxisCloseToPlane both sort that list by angle with a rough
 * double comparer, break ties by enum value, and take the first or the last entry.
 */
using Autodesk.Revit.DB;
using Common;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace RevitCommon
{
    /// <summary>
    /// Utils about AxisName.
    /// </summary>
    public static class AxisNameUtils
    {
        /// <summary>
        /// Return axises and their acute angles to the vector.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<KeyValuePair<AxisName, double>> GetAxisAngles(XYZ dir, Transform tsfm, params AxisName[] axises)
        {
            dir.AssertNotZeroVector(nameof(dir));
            tsfm.AssertNotNull(nameof(tsfm));

            List<AxisName> axisesToFind;
            // A null or empty axis list means all three axes, in the order Z, Y, X, which is also
            // the order of the returned pairs.
            if (axises == null || axises.Length == 0)
            {
                axisesToFind = new List<AxisName>();
                axisesToFind.Add(AxisName.Z);
                axisesToFind.Add(AxisName.Y);
                axisesToFind.Add(AxisName.X);
            }
            else
            {
                // 去掉重复。
                axisesToFind = axises.Distinct().ToList();
            }

            var angles = new List<KeyValuePair<AxisName, double>>();
            foreach (var axis in axisesToFind)
            {
                // Each axis is measured against the matching basis vector of the transform, so
                // angles are taken in the transform's frame rather than world coordinates; any
                // axis value other than X, Y or Z throws.
                var axisAngle = axis switch
                {
                    AxisName.Z => new KeyValuePair<AxisName, double>(AxisName.Z, dir.AngleTo(tsfm.BasisZ).ToAcute0()),
                    AxisName.Y => new KeyValuePair<AxisName, double>(AxisName.Y, dir.AngleTo(tsfm.BasisY).ToAcute0()),
                    AxisName.X => new KeyValuePair<AxisName, double>(AxisName.X, dir.AngleTo(tsfm.BasisX).ToAcute0()),
                    _ => throw ExceptionHelper.ArgumentOutOfRange(nameof(axis), axis.ToString()),
                };
                angles.Add(axisAngle);
            }

            return angles;
        }

        /// <summary>
        /// Return closest axis.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AxisName AxisClosetToVector(Transform tsfm, XYZ dir, params AxisName[] axises)
        {
            var axises2 = GetAxisAngles(dir, tsfm, axises);

            // The smallest angle wins: a vector 10 degrees off Z and 80 off X returns Z. Angles
            // equal under the rough comparer fall back to the numeric enum value, so the
            // lower-valued axis is chosen.
            return axises2.OrderBy(a => a.Value, DoubleComparer.DefaultRough).ThenBy(a => (int)a.Key).First().Key;
        }

        /// <summary>
        /// Return closest axis.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AxisName AxisCloseToPlane(Transform transform, XYZ planeNormal, params AxisName[] axises)
        {
            var axises2 = GetAxisAngles(planeNormal, transform, axises);

            // The axis with the largest angle to the normal lies most nearly in the plane, and
            // Last picks it. Ties are still ordered by ascending enum value, so here the
            // higher-valued axis wins.
            return axises2.OrderBy(a => a.Value, DoubleComparer.DefaultRough).ThenBy(a => (int)a.Key).Last().Key;
        }
    }
}
