/*
 * Folds angles in radians into fixed ranges: ToObtuse reduces them modulo π, ToAcute folds that
 * result into [0, π/2], and ToAcute2 replaces a near-zero result with π/2.
 */
using System;
using static Common.DoubleExtensions;

namespace Connection
{
    public static class AngleUtils
    {
        /// <summary>
        /// Result lies in [0, π/2].
        /// </summary>
        public static double ToAcute(double rad)
        {
            // C# % keeps the dividend's sign, so Abs is needed before folding; e.g. 2.5 rad stays
            // 2.5, then becomes π − 2.5 ≈ 0.64.
            rad = Math.Abs(ToObtuse(rad));

            if (rad >= Math.PI / 2)
            {
                return Math.PI - rad;
            }
            else
            {
                return rad;
            }
        }

        public static double ToAcute2(double rad)
        {
            var tmp = ToAcute(rad);

            if (!tmp.IsAlmostZero())
            {
                return tmp;
            }
            else
            {
                // Multiples of π, such as π itself, fold to zero and end up here.
                return Math.PI / 2;
            }
        }

        public static double ToObtuse(double rad)
        {
            return rad % Math.PI;
        }
    }
}
