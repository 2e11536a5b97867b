/*
 * Performs a saddle bend on an MEP curve between two points. The curve is split at Start and End,
 * and the middle piece is moved sideways so that its line passes through StartOffset. Two copied
 * segments and four elbows then route the run out and back. The constructor validates End, orders
 * the two points along the element and computes both offset points. Execute makes the edits and
 * rolls back the elbow step on ValidMepCurveException.
 */
using System;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace Connection
{
    /// <summary>
    /// 管道的单点翻弯处理器
    /// </summary>
    public sealed class SingleSaddleBend : SingleOSBBase
    {
        public const string SADDLE_BEND_DIM_ERROR = "翻弯尺寸不足，请尝试增加角度、距离，或减少高度";
        public const string START_EQUAL_END = "翻弯的起点和终点重合";

        public XYZ Start { get; private set; }

        public XYZ End { get; private set; }

        public XYZ StartOffset { get; private set; }

        public XYZ EndOffset { get; private set; }

        public SingleSaddleBend(MEPCurve elem, XYZ start, XYZ end, double offset,
            double angle, XYZ sideVec) : base(elem, start, offset, angle, sideVec)
        {
            end.AssertNotNull(nameof(end));
            using (var elemLine = elem.GetLine())
            {
                // End must lie on the bounded centre line, just as the base constructor requires
                // for start.
                if (!elemLine.BoundContains(end, false))
                {
                    throw new PointNotInCurveExcepion();
                }
            }

            // 如果start与end重合，则无效
            if (start.IsAlmostEqualTo(end))
            {
                throw new InvalidOperationException(START_EQUAL_END);
            }

            // 如果start到end的方向与元素方向相反，则反转
            if (elem.GetDirectionVector().IsOppositeDirection(end - start))
            {
                // After the swap, Start precedes End along the element's direction vector; Execute
                // relies on this when it splits the curve a second time.
                Util.Swap(ref start, ref end);
            }

            this.Start = start;
            this.End = end;

            // 计算偏移
            this.StartOffset = this.Start + this.ElemSelfFront *
                (offset * Math.Cos(this.AngleRad) / Math.Sin(this.AngleRad)) +
                this.BendVector * offset;
            this.EndOffset = this.End - this.ElemSelfFront *
                (offset * Math.Cos(this.AngleRad) / Math.Sin(this.AngleRad)) +
                this.BendVector * offset;
            var offset_vec = this.EndOffset - this.StartOffset;

            // 偏移线的方向与图元本身方向相反时？
            if (offset_vec.IsOppositeDirection(this.ElemSelfFront))
            {
                throw new MepCurveLineInvertedException(offset_vec);
            }
        }

        public override void Execute()
        {
            var doc = this.MainElem.Document;

            MEPCurve curveOrigin = null;
            MEPCurve curveMiddle = null;
            MEPCurve curveEnd = null;

            curveOrigin = this.MainElem;

            // 在起点前截断
            var startRes = curveOrigin.BreakMepCurve(Start);
            // First is kept as the piece before Start; Second still contains End and is split
            // again.
            curveOrigin = startRes.First;
            var others = startRes.Second;

            // 在终点前截断
            var endRes = others.BreakMepCurve(End);
            curveMiddle = endRes.First;
            curveEnd = endRes.Second;

            // 计算中部管段所在路线应平移的方向和距离
            var tempMovDisp = StartOffset - StartOffset.UnboundProject(curveMiddle.GetLine());

            ElementTransformUtils.MoveElement(doc, curveMiddle.Id, tempMovDisp);

            // 复制翻弯管段
            var curveOffset = MepCurveExt.CopyMepCurve(curveOrigin, Start, StartOffset);
            // Both connecting segments are built by CopyMepCurve from curveOrigin, one from Start
            // to StartOffset and one from EndOffset to End.
            var curveEndOffset = MepCurveExt.CopyMepCurve(curveOrigin, EndOffset, End);

            using (var subtrans = new SubTransaction(doc))
            {
                subtrans.Start();

                try
                {
                    // 翻弯第一处
                    var elbow = new ElbowObtuse(curveOrigin, curveOffset,
                        End - Start, Start - StartOffset);
                    elbow.Execute();

                    // 翻弯第二处
                    var elbow1 = new ElbowObtuse(curveOffset, curveMiddle,
                        StartOffset - Start, StartOffset - EndOffset);
                    elbow1.Execute();

                    // 翻弯第三处
                    var elbow2 = new ElbowObtuse(curveMiddle, curveEndOffset,
                        EndOffset - StartOffset, EndOffset - End);
                    elbow2.Execute();

                    // 翻弯第四处
                    var elbow3 = new ElbowObtuse(curveEndOffset, curveEnd,
                        End - EndOffset, Start - End);
                    elbow3.Execute();

                    subtrans.Commit();
                }
                catch (ValidMepCurveException)
                {
                    // The rollback covers only the elbows; the splits, the move and the copies
                    // were made before this sub-transaction started.
                    subtrans.RollBack();
                    throw;
                }
            }
        }
    }
}
