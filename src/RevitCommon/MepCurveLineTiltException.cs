using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using JetBrains.Annotations;

namespace RevitCommon
{
    /// <summary>
    /// 连接操作之后管线的方向偏离了原方向（既未保持，也不是反向），通常是管线有微小的倾斜坡度。
    /// </summary>
    public sealed class MepCurveLineTiltException : MepCurveException
    {
        private readonly MEPCurve _elem;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MepCurveLineTiltException([NotNull] MEPCurve elem, XYZ oriDir)
            : base(oriDir, "在执行连接操作之后，管线发生倾斜。")
        {
            _elem = elem;
            // As in MepCurveLineInvertedException, the direction after the join is kept as a unit
            // vector so it can be compared with OriginalDirection.
            ElemDirection = elem.GetDirectionVector().Normalize();
        }

        /// <summary>
        /// 倾斜的管线图元。
        /// </summary>
        public MEPCurve Elem { [MethodImpl(MethodImplOptions.NoInlining)] get { return _elem; } }

        /// <summary>
        /// 连接操作之后管线的方向（单位向量）。
        /// </summary>
        public XYZ ElemDirection { [MethodImpl(MethodImplOptions.NoInlining)] get; }
    }
}
