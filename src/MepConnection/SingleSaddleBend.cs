/*
 * Builds a saddle bend, a raised detour, on a single MEP curve between two interior points. The
 * constructor checks the points and computes the two raised points. PreBreak splits the curve into
 * three pieces inside a sub-transaction. Reconnect lifts the middle piece, copies two climbing
 * pieces and joins the five pieces with four elbows. Reconnect returns at once unless PreBreak has
 * already succeeded, so the calls must be made in that order.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using Wintellect.PowerCollections;

namespace MepConnection
{


    /// <summary>
    ///     单管翻弯过渡件。(不含大小头)
    /// </summary>
    public sealed class SingleSaddleBend : SingleOffsetSaddleBendBase
    {
        /// <summary>
        /// The raised points sit offset along BendVector, and their run along the curve is offset
        /// times cot(AngleRad); ElemSelfFront, BendVector and AngleRad come from the base class.
        /// Example: offset 1 at 45° gives a run of 1, so StartOffset = Start + 1·front +
        /// 1·BendVector; at 30° the run is about 1.732.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SingleSaddleBend(MEPCurve elem, XYZ start, XYZ end, double offset, double angle, XYZ sideVec) : base(elem, start, offset, angle, sideVec)
        {
            end.AssertNotNull(nameof(end));
            using (var line = elem.GetLine())
            {
                // End must lie strictly inside the curve: a point off the line or on either
                // endpoint is rejected.
                if (!line.Contains(end) || line.IsEndPoint(end))
                {
                    throw new PointNotInCurveExcepion();
                }
            }
            if (start.IsAlmostEqualTo(end))
            {
                throw new InvalidOperationException(START_EQUAL_END);
            }
            // Reorders the points so that Start comes first along the curve direction; the offset
            // formulas below depend on this. Example: a curve running +X with start x=5 and end
            // x=2 is swapped to Start x=2, End x=5.
            if (elem.GetDirectionVector().IsOppositeDirection(end - start)) Util.Swap(ref start, ref end);

            Start = start;
            End = end;
            StartOffset = Start + ElemSelfFront * (offset * Math.Cos(AngleRad) / Math.Sin(AngleRad)) + BendVector * offset;

            // EndOffset steps backward by the same run, so the two climbs lean toward each other.
            EndOffset = End - ElemSelfFront * (offset * Math.Cos(AngleRad) / Math.Sin(AngleRad)) + BendVector * offset;

            var offsetVec = EndOffset - StartOffset;
            // Rejects a bend whose two runs together exceed the Start–End distance. Example: 45°
            // with offset 2 gives runs of 2 + 2 = 4; if Start and End are 3 apart, EndOffset falls
            // behind StartOffset and the exception is thrown.
            if (offsetVec.IsOppositeDirection(ElemSelfFront)) throw new MepCurveLineInvertedException(elem, offsetVec);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void PreBreak()
        {
            // A second call does nothing once the split has succeeded, so the curve is never split
            // twice.
            if (IsPreBroken) return;
            using (var subtran = new SubTransaction(Doc))
            {
                subtran.Start();
                try
                {
                    // The Second part of the first split is split again at End, so it must be the
                    // part holding End. BrokenElems ends up ordered as start piece, middle piece,
                    // end piece, and Reconnect indexes it in that order.
                    var res1  = MainElem.BreakMepCurve(Start);
                    var start = res1.First;
                    BrokenElems.Add(start);
                    var res2 = res1.Second.BreakMepCurve(End);
                    var mid  = res2.First;
                    BrokenElems.Add(mid);
                    var end = res2.Second;
                    BrokenElems.Add(end);
                    subtran.Commit();
                    // Set only after a successful commit, so Reconnect never acts on a
                    // half-finished split.
                    IsPreBroken = true;
                }
                catch (Exception ex)
                {
                    // Failures are logged and rolled back, not rethrown; callers can only see the
                    // failure through IsPreBroken staying false.
                    DiagnosticUtils.Diagnostic(ex, "单管翻弯 PreBreak 异常");
                    subtran.RollBack();
                    IsPreBroken = false;
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Reconnect()
        {
            if (!IsPreBroken) return;
            using (var subtran = new SubTransaction(Doc))
            {
                subtran.Start();
                try
                {
                    // The start piece still lies on the original line, so the vector from its
                    // unbounded line to StartOffset is exactly the lift that puts the middle piece
                    // on the raised line.
                    var vec1 = StartOffset - StartOffset.UnboundProject(BrokenElems[0].GetLine());
                    ElementTransformUtils.MoveElement(Doc, BrokenElems[1].Id, vec1);

                    // The climbing pieces copy their neighbouring pieces and span
                    // Start→StartOffset and EndOffset→End; ClimbElems[0] is the start climb and
                    // ClimbElems[1] the end climb.
                    ClimbElems.Add(BrokenElems[0].CopyMepCurve(Start, StartOffset));
                    ClimbElems.Add(BrokenElems[2].CopyMepCurve(EndOffset, End));

                    // Elbows are placed at Start, StartOffset, EndOffset and End in turn. Each one
                    // is given the two pieces it joins and two direction vectors built from the
                    // computed points.
                    var startElbowObtuse = new ElbowObtuse(BrokenElems[0], ClimbElems[0], End - Start, Start - StartOffset); startElbowObtuse.Execute();
                    var startElbowAcute = new ElbowObtuse(ClimbElems[0], BrokenElems[1], StartOffset - Start, StartOffset - EndOffset); startElbowAcute.Execute();
                    var endElbowAcute = new ElbowObtuse(BrokenElems[1], ClimbElems[1], EndOffset - StartOffset, EndOffset - End); endElbowAcute.Execute();
                    var endElbowObtuse = new ElbowObtuse(ClimbElems[1], BrokenElems[2], End - EndOffset, Start - End); endElbowObtuse.Execute();
                    // All four elbows must succeed before the commit; a thrown exception leaves
                    // the sub-transaction uncommitted.
                    subtran.Commit();
                }
                catch (MepCurveException)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Start and End lie on the original curve and are ordered along its direction by the
        /// constructor.
        /// </summary>
        public XYZ Start { get; private set; }

        public XYZ End { get; private set; }

        /// <summary>
        /// Start and End shifted along BendVector and pulled inward by the climb run.
        /// </summary>
        public XYZ StartOffset { get; private set; }

        public XYZ EndOffset { get; private set; }
    }
}
