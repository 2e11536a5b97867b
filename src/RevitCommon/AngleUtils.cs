/*
 * Wraps angles in radians into fixed ranges and classifies them as acute, right or obtuse.
 * ToHalfCircular and ToCircular0 wrap by repeatedly adding or subtracting π or 2π. The other
 * conversions build on those two, then fold the result or move an endpoint that AlmostEquals
 * matches.
 */
using Common;
using System;
using System.Runtime.CompilerServices;

namespace RevitCommon
{
    public static class AngleUtils
    {
        /// <summary>
        /// 折算到 0 到 π/2 之间的锐角
        /// </summary>
        /// <param name="radian">弧度</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double ToAcute0(this double radian)
        {
            // Folds the [0, π] result about π/2 into [0, π/2]: 2π/3 becomes π/3, and −π/4 wraps to
            // 3π/4 and then folds to π/4.
            var result = AngleUtils.ToHalfCircular(radian);
            if (result > Math.PI / 2)
            {
                result = Math.PI - result;
            }
            return result;
        }

        /// <summary>
        /// Same as ToAcute0, except that a value AlmostEquals treats as π/2 is reported as 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double ToAcute1(double radian)
        {
            var ant = AngleUtils.ToAcute0(radian);
            if (ant.AlmostEquals(Math.PI / 2))
            {
                ant = 0;
            }
            return ant;
        }
        /// <summary>
        /// Mirror of ToAcute1: a value AlmostEquals treats as 0 is reported as π/2.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double ToAcute2(this double radian)
        {
            var ant = AngleUtils.ToAcute0(radian);
            if (ant.AlmostEquals(0))
            {
                ant = Math.PI / 2;
            }
            return ant;
        }

        /// <summary>
        /// 直接取与半圆重复后的角度
        /// </summary>
        /// <param name="radian">弧度</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double ToHalfCircular2(double radian)
        {
            // ToHalfCircular keeps exactly π (2π yields π), which is the same line as 0;
            // collapsing it gives the range [0, π).
            var ant = AngleUtils.ToHalfCircular(radian);
            if (ant.AlmostEquals(Math.PI))
            {
                ant = 0;
            }

            return ant;
        }

        /// <summary>
        /// 直接取与半圆重复后的角度
        /// </summary>
        /// <param name="radian">弧度</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double ToHalfCircular(this double radian)
        {
            // Shifts by π until the value lies in [0, π], keeping π itself; 5π/2 → 3π/2 → π/2. The
            // loop count grows with the input's magnitude.
            var result = radian;
            while (result < 0)
            {
                result = result + Math.PI;
            }

            while (result > Math.PI)
            {
                result = result - Math.PI;
            }

            return result;
        }

        /// <summary>
        /// 直接取与整圆重复后的角度
        /// </summary>
        /// <param name="radian">弧度</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double ToCircular0(double radian)
        {
            // Wraps by 2π into [0, 2π) with an exclusive upper bound, so 2π gives 0 and −π/2 gives
            // 3π/2.
            var result = radian;
            while (result < 0)
            {
                result = result + 2 * Math.PI;
            }

            while (result >= 2 * Math.PI)
            {
                result = result - 2 * Math.PI;
            }

            return result;
        }

        /// <summary>
        /// 带方向的整圆重复后的角度
        /// </summary>
        /// <param name="radian">弧度</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double ToCircular1(double radian)
        {
            // Moves the upper half down by 2π, giving a signed angle in (−π, π]: 3π/2 becomes
            // −π/2, and π stays π.
            var cir = AngleUtils.ToCircular0(radian);
            if (cir > Math.PI)
            {
                return cir - 2 * Math.PI;
            }
            else
            {
                return cir;
            }
        }

        /// <summary>
        /// Uses the absolute value, so −π/3 is acute just like π/3.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsAcuteAngle(double radian, double angleTolerance = Constants.AngleTolerance)
        {
            return (Math.Abs(radian)).LessThan(Math.PI / 2, angleTolerance);
        }

        /// <summary>
        /// Compares the value as given without Math.Abs, so −π/2 is not matched.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsRightAngle(double radian, double angleTolerance = Constants.AngleTolerance)
        {
            return DoubleUtils.AlmostEquals(radian, Math.PI / 2, angleTolerance);
        }

        /// <summary>
        /// The absolute value must lie between π/2 and π, with both bounds compared using the
        /// tolerance.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsObtuseAngle(this double radian, double angleTolerance = Constants.AngleTolerance)
        {
            double absValue = Math.Abs(radian);
            return absValue.LessThan(Math.PI, angleTolerance) && absValue.GreaterThan(Math.PI / 2, angleTolerance);
        }

    }
}
