/*
 * Builds a saddle bend across two parallel MEP curves. Each curve is split once at Start or End:
 * the part beyond each split point stays at its original height, and the part between the split
 * points is raised. The constructor checks the curves and points, then computes the raised points;
 * each side has its own offset and angle. PreBreak performs the splits and sorts the pieces into
 * the fixed and raised roles. Reconnect moves the raised pieces, adds two climbing pieces and
 * places four elbows, and it does nothing unless PreBreak succeeded first.
 */
using System;
using System.Diagnostics.Contracts;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace MepConnection
{
    /// <summary>
    /// 双管翻弯过渡件。（不含大小头）
    /// </summary>
    public sealed class TwoSaddleBend : OffsetSaddleBendBase
    {[MethodImpl(MethodImplOptions.NoInlining)]
        public override void PreBreak()
        {
            // BreakCurve returns one half of the split while the original element keeps the other
            // half. Comparing the midpoints shows which half is ahead along ProcessDirection. On
            // the start side the half ahead is raised, and StartElem is reassigned so that it
            // always holds the half behind Start.
            if (IsPreBroken) return;
            using (var subtran = new SubTransaction(Doc))
            {
                subtran.Start();
                try
                {
                    var startElemBreak = StartElem.BreakCurve(Start);
                    var startDir       = startElemBreak.Midpoint() - StartElem.Midpoint();
                    if (startDir.IsSameDirectionAs(ProcessDirection))
                    {
                        StartOffsetElem = startElemBreak;
                    }
                    else
                    {
                        StartOffsetElem = StartElem;
                        StartElem = startElemBreak;
                    }

                    // The end side mirrors this: the half ahead of End stays as EndElem, and the
                    // half behind it becomes EndOffsetElem. Example: with ProcessDirection +X and
                    // End at x=10, a new piece spanning x 10–20 lies ahead, so it becomes EndElem
                    // and the original x<10 part becomes EndOffsetElem.
                    var endElemBreak = EndElem.BreakCurve(End);
                    var endDir       = endElemBreak.Midpoint() - EndElem.Midpoint();
                    if (endDir.IsSameDirectionAs(ProcessDirection))
                    {
                        EndOffsetElem = EndElem;
                        EndElem       = endElemBreak;
                    }
                    else
                    {
                        EndOffsetElem = endElemBreak;
                    }


                    subtran.Commit();
                    IsPreBroken = true;
                }
                catch (Exception ex)
                {
                    // Logged without a message and rolled back rather than rethrown; IsPreBroken
                    // stays false, which turns Reconnect into a no-op.
                    DiagnosticUtils.Diagnostic(ex, null);
                    subtran.RollBack();
                    IsPreBroken = false;
                }
            }
        }[MethodImpl(MethodImplOptions.NoInlining)]
        public override void Reconnect()
        {
            if (!IsPreBroken) return;
            using (var subtran = new SubTransaction(Doc))
            {
                subtran.Start();
                try
                {
                    // The negated shortest vector between the piece's line and StartOffset is the
                    // translation that puts the piece onto the raised line.
                    var vec0 = StartOffsetElem.GetLine().ShortestVectorFrom(StartOffset);
                    var vec1 = -vec0;
                    // The move is skipped when the piece is already on the raised line. The
                    // regenerate lets the later geometry calls see the moved position.
                    if (!vec1.IsZeroLength())
                    {
                        ElementTransformUtils.MoveElement(Doc, StartOffsetElem.Id, vec1);
                        Doc.Regenerate();
                    }


                    var vec2 = EndOffsetElem.GetLine().ShortestVectorFrom(EndOffset);
                    var vec3 = -vec2;
                    if (!vec3.IsZeroLength())
                    {
                        ElementTransformUtils.MoveElement(Doc, EndOffsetElem.Id, vec3);
                        Doc.Regenerate();
                    }

                    // The climbing pieces are copied from the fixed pieces and span
                    // Start→StartOffset and End→EndOffset.
                    var climbStartElem = StartElem.CopyMepCurve(Start, StartOffset);
                    var climbEndElem   = EndElem.CopyMepCurve(End,     EndOffset);

                    // Elbows go at Start, StartOffset, EndOffset and End in that order. Each side
                    // pairs ProcessDirection or its reverse with the slope of its own climb, so
                    // the two sides may use different angles.
                    var startElbowObtuse = new ElbowObtuse(StartElem, climbStartElem, ProcessDirection, Start - StartOffset);
                    startElbowObtuse.Execute();

                    var upper = new ElbowObtuse(climbStartElem, StartOffsetElem, StartOffset - Start, -ProcessDirection);

                    upper.Execute();

                    var lowerEnd     = new ElbowObtuse(EndOffsetElem, climbEndElem, ProcessDirection, EndOffset - End);
                    lowerEnd.Execute();
                    var lower        = new ElbowObtuse(climbEndElem, EndElem,       End - EndOffset, -ProcessDirection);
                    lower.Execute();
                    subtran.Commit();
                }
                catch (MepCurveException)
                {
                    // Only MepCurveException is named here. Any exception leaves the
                    // sub-transaction uncommitted and propagates to the caller, unlike PreBreak,
                    // which swallows errors.
                    throw;
                }
            }
        }
        /// <summary>
        /// Saddle bend from Start on startElem to End on endElem, two parallel curves of one run;
        /// each raised point is offset along BendVector at its own height and angle.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TwoSaddleBend(MEPCurve startElem, MEPCurve endElem, XYZ start, XYZ end, XYZ sideVec,
            double offset1, double offset2, double angle1, double angle2) : base(startElem, endElem)
        {
            // Start must lie strictly inside startElem and End strictly inside endElem, and the
            // two curves must have parallel centres.
            start.AssertNotNull(nameof(start));
            end.AssertNotNull(nameof(end));
            sideVec.AssertNotZeroVector(nameof(sideVec));
            if (!startElem.IsCenterParallelTo(endElem)) throw new NotParallelException();
            using (var line = startElem.GetLine())
            {
                if (!line.Contains(start) || line.IsEndPoint(start)) throw new PointNotInCurveExcepion();
            }
            using (var line = endElem.GetLine())
            {
                if (!line.Contains(end) || line.IsEndPoint(end)) throw new PointNotInCurveExcepion();
            }
            if (start.IsAlmostEqualTo(end)) throw new InvalidOperationException(START_EQUAL_END);

            StartElem = startElem;
            EndElem = endElem;
            Start = start;
            End = end;
            var front = startElem.GetSelfDirection(RevitOrient.Front);
            // The curve's front direction is flipped when needed so that it points from Start
            // toward End. Example: with front +X and end − start = (−5, 0, 0), the dot product is
            // negative, so ProcessDirection becomes −X. Only the sign of the dot product matters,
            // so a sideways gap between the two parallel curves does not change the result.
            ProcessDirection = front.DotProduct(end - start) < 0 ? -front : front;
            // Round curves use their own side-vector helper; both paths turn sideVec into the
            // direction in which the bend rises.
            BendVector = startElem.IsRound() ? startElem.GetRoundSideVector(sideVec) : startElem.GetSideVector(sideVec);
            // Each angle is converted separately, so the two climbs may slope differently.
            AngleRad1 = AngleUtils.ToAcute2(angle1);
            AngleRad2 = AngleUtils.ToAcute2(angle2);
            // The rise is offset1 and the run is offset1·cot(AngleRad1). Example: offset1 1 at 60°
            // gives a run of about 0.577; EndOffset mirrors this backward from End using offset2
            // and AngleRad2.
            StartOffset = Start + ProcessDirection * (offset1 * Math.Cos(AngleRad1) / Math.Sin(AngleRad1)) + BendVector * offset1;
            EndOffset = End - ProcessDirection * (offset2 * Math.Cos(AngleRad2) / Math.Sin(AngleRad2)) + BendVector * offset2;
            // Raised points that cross each other leave no room for the middle piece.
            if ((EndOffset - StartOffset).IsOppositeDirection(ProcessDirection)) throw new InvalidOperationException(SADDLE_BEND_DIM_ERROR);
        }

        /// <summary>
        /// 缺失的MEPCurve。起点
        /// </summary>
        public MEPCurve StartElem { get; private set; }

        /// <summary>
        /// 缺失的MEPCurve，终点
        /// </summary>
        public MEPCurve EndElem { get; private set; }

        /// <summary>
        /// 被拆分开后偏移后的管道，起点
        /// </summary>
        public MEPCurve StartOffsetElem { get; private set; }

        /// <summary>
        /// 被拆分开后偏移后的管道，终点
        /// </summary>
        public MEPCurve EndOffsetElem { get; private set; }

        /// <summary>
        /// 施工方向
        /// </summary>
        public XYZ ProcessDirection { get; private set; }

        /// <summary>
        /// 弯曲中点方向
        /// </summary>
        public XYZ BendVector { get; private set; }

        /// <summary>
        /// 起点起始点
        /// </summary>
        public XYZ Start { get; private set; }

        /// <summary>
        /// 出发终点
        /// </summary>
        public XYZ End { get; private set; }

        /// <summary>
        /// Raised point above Start; the start climb and the moved StartOffsetElem meet here.
        /// </summary>
        public XYZ StartOffset { get; private set; }

        /// <summary>
        /// Raised point above End; the end climb and the moved EndOffsetElem meet here.
        /// </summary>
        public XYZ EndOffset { get; private set; }

        /// <summary>
        /// 第一个弯头角度
        /// </summary>
        public double AngleRad1 { get; private set; }

        /// <summary>
        /// 第二个弯头角度
        /// </summary>
        public double AngleRad2 { get; private set; }
    }


}
