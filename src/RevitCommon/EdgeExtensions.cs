/*
 * Samples points along a Revit Edge by taking its curve and handing it to
 * CurveUtils.GetParamPoints, so the clamping and bound rules of that method apply.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;
using JetBrains.Annotations;

namespace RevitCommon
{
    public static class EdgeExtensions
    {
        /// <summary>
        ///     获取曲线上的离散点。不适用于无界的曲线。
        /// </summary>
        /// <param name="edge">曲线。不能为<c>null</c>。不能是无界的。</param>
        /// <param name="num">离散点数量。小于0 时取相反数，等于0时取 1，大于10000时为 10000。</param>
        /// <exception cref="ArgumentNullException"><paramref name="edge" /> 为<c>null</c>。</exception>
        /// <exception cref="ArgumentException"><paramref name="edge" /> 是无界的。</exception>
        /// <returns>曲线上的离散点。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [NotNull]
        public static List<XYZ> GetParamPoints([NotNull] this Edge edge, int num = 100)
        {
            edge.AssertNotNull("edge");

            Curve curve = edge.AsCurve();
            var lstPoints = new List<XYZ>();
            if (curve != null)
            {
                return CurveUtils.GetParamPoints(curve, num);
            }

            // An edge whose AsCurve gives null makes the call fail rather than return an empty
            // list.
            throw new InvalidOperationException("从Edge获取Curve失败");
        }
    }
}
