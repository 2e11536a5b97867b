/*
 * Builds a single-pipe offset on one MEP curve: the constructor fixes the travel direction, bend
 * vector, centre offset and angle, then computes StartOffset, where the raised segment ends, and
 * rejects it unless it projects strictly inside the curve. PreBreak must run first; it splits the
 * curve at Start and stores both halves in travel order. Reconnect then may move the second half
 * onto the offset line, copies a climb segment from Start to StartOffset and joins it to both
 * halves with two elbows. The three steps share BrokenElems, ClimbElems and IsPreBroken from the
 * base class.
 */
using Autodesk.Revit.DB;

using RevitCommon;
using System.Runtime.CompilerServices;
using Common;
using System;


namespace MepConnection
{
    public sealed class SingleOffset : SingleOffsetSaddleBendBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SingleOffset(MEPCurve elem, XYZ start,
            double offset, double angle,
            XYZ sideVec, XYZ procDir) : base(elem, start, offset, angle, sideVec)
        {
            procDir.AssertNotZeroVector("procDir");
            MainElem = elem;

            // procDir是方向而非位置向量

            if (procDir.IsPerpendicularTo(ElemSelfFront))
            {
                // A procDir perpendicular to the run gives no preference, so the curve's own front
                // is used, the same as for an acute angle.
                ProcessDirection = ElemSelfFront;
            }
            else if (procDir.AngleTo(ElemSelfFront).LessThan(Math.PI / 2, Constants.Epsilon))
            {
                ProcessDirection = ElemSelfFront;
            }
            else if (procDir.AngleTo(ElemSelfFront).GreaterThan(Math.PI / 2, Constants.Epsilon))
            {
                // Only an obtuse angle to the front reverses travel, so ProcessDirection is always
                // parallel to the curve.
                ProcessDirection = -ElemSelfFront;
            }

            // 偏移方向
            BendVector = GetBendVector(sideVec);

            // 中线偏移量
            CenterOffset = Math.Abs(offset);
        
            // 弧度值处理
            AngleRad = AngleUtils.ToAcute1(angle);

            // ToAcute1 can give zero, which would make the cotangent below divide by zero; π/2
            // puts StartOffset straight across from Start. For CenterOffset 0.5 and AngleRad π/4,
            // cos/sin is 1 and StartOffset = Start + 0.5·ProcessDirection + 0.5·BendVector; with
            // π/2 it is Start + 0.5·BendVector.
            if (AngleRad.AlmostEquals(0))
            {
                // 一样要修正.
                AngleRad = Math.PI / 2;
            }

            // 起始点
            Start = start;

            // 偏移后的终点
            StartOffset = start + ProcessDirection * (CenterOffset * Math.Cos(AngleRad) / Math.Sin(AngleRad))
                          + BendVector * CenterOffset;

            

            // 检验合法性
            var line = MainElem.GetLine();

            // The end of the climb must project strictly inside the main curve, otherwise the
            // second half after the break would not reach it.
            var proj = StartOffset.UnboundProject(line);

            if (!line.Contains(proj) || line.IsEndPoint(proj))
            {
                throw new PointNotInCurveExcepion();
            }
        }

        /// <summary>
        /// 行进方向向量
        /// </summary>
        public XYZ ProcessDirection { get; private set; }

        /// <summary>
        /// 单管偏移开始点
        /// </summary>
        public XYZ Start { get; private set; }

        /// <summary>
        /// 单管偏移偏移后的终点
        /// </summary>
        public XYZ StartOffset { get; private set; }

        /// <summary>
        /// 预先打断
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void PreBreak()
        {
            // Repeated calls do nothing once a break has succeeded.
            if (IsPreBroken) return;
            using (var tr = new SubTransaction(Doc))
            {
                tr.Start();
                try
                {
                    // 切割主管
                    var pair = MainElem.BreakMepCurve(Start);

                    // 控制添加的顺序
                    if (ProcessDirection.IsSameDirectionAs(ElemSelfFront))
                    {
                        // The pair is added so that index 0 is the half the travel leaves Start
                        // from and index 1 the half it continues on; Reconnect relies on this
                        // order.
                        BrokenElems.Add(pair.First);
                        BrokenElems.Add(pair.Second);
                    }
                    else if (ProcessDirection.IsOppositeDirection(ElemSelfFront))
                    {
                        BrokenElems.Add(pair.Second);
                        BrokenElems.Add(pair.First);
                    }
                    else
                    {
                        // Raised inside the try, so it ends in the rollback below, not with the
                        // caller.
                        throw new InvalidOperationException("单管偏移的行进方向与主管中心线不平行");
                    }

                    tr.Commit();

                    IsPreBroken = true;
                }
                catch (Exception e)
                {
                    // Failures are not rethrown: the break is rolled back, the list emptied and
                    // IsPreBroken left false, which is how callers and Reconnect see the failure.
                    e.Diagnostic();
                    tr.RollBack();

                    BrokenElems.Clear();
                    IsPreBroken = false;
                }
            }
        }

        /// <summary>
        /// 重连
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Reconnect()
        {
            // Without a successful PreBreak there are no halves to join.
            if(!IsPreBroken) return;

            using (var tr = new SubTransaction(MainElem.Document))
            {
                tr.Start();
                try
                {
                    // 二次校正
                    var startToSecondElem = StartOffset.ShortestVectorTo(BrokenElems[1].GetLine());

                    XYZ fixVec = -startToSecondElem;

                    // The move is done only when the second half lies against the bend side, i.e.
                    // it still needs to be lifted onto the offset line.
                    if (!fixVec.IsZeroLength()
                        && startToSecondElem.IsOppositeDirection(BendVector)
                    )
                    {
                        using (var subTr = new SubTransaction(Doc))
                        {
                            subTr.Start();
                            var fixOldMid = BrokenElems[0].Midpoint();
                            ElementTransformUtils.MoveElement(Doc, BrokenElems[1].Id, fixVec);

                            // If moving the second half also shifted the first half's midpoint,
                            // the two are still joined, so the move is refused with an exception.
                            if (!fixOldMid.IsAlmostEqualTo(BrokenElems[0].Midpoint(), 1e-6))
                            {
                                throw new MepCurveNotIsolateException(BrokenElems[1].Id,
                                    BrokenElems[0].Id, fixVec.Normalize());
                            }
                            subTr.Commit();
                        }
                    }

                    // The climb copies the first half's type and size between Start and
                    // StartOffset.
                    ClimbElems.Add(BrokenElems[0].CopyMepCurve(Start, StartOffset));

                    // 左肘
                    ElbowObtuse leftElbow = new ElbowObtuse(BrokenElems[0], ClimbElems[0],
                        Start - BrokenElems[0].Midpoint(),
                        Start - ClimbElems[0].Midpoint());
                    // Each elbow is given, per element, a vector from its midpoint toward the
                    // shared joint.
                    leftElbow.Execute();

                    // 右肘
                    ElbowObtuse rightElbow = new ElbowObtuse(ClimbElems[0], BrokenElems[1],
                        StartOffset - ClimbElems[0].Midpoint(),
                        -ProcessDirection);
                    // For the second half the joint lies behind it in travel order, so
                    // -ProcessDirection points from its midpoint toward StartOffset.
                    rightElbow.Execute();
                    tr.Commit();
                }
                catch (MepCurveException)
                {
                    // These exceptions reach the caller and Commit is skipped.
                    throw;
                }
                catch (AlreadyConnectedException)
                {
                    throw;
                }
            }
        }
    }
}
