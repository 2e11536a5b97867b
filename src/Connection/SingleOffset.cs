/*
 * Performs a single offset on an MEP curve. The curve is split at Start, the piece ahead along
 * ProcessDirection is shifted so its end at Start moves to StartOffset, and a copied segment joins
 * the two pieces through two elbows. The constructor fixes the direction and computes StartOffset.
 * Execute makes the edits and rolls back the elbow step on ValidMepCurveException.
 */
using System;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace Connection
{
    public sealed class SingleOffset : SingleOSBBase
    {
        public XYZ ProcessDirection { get; private set; }

        public XYZ Start { get; private set; }

        public XYZ StartOffset { get; private set; }

        public SingleOffset(MEPCurve elem, XYZ start, double offset, double angle, XYZ sideVec, XYZ procDir)
            : base(elem, start, offset, angle, sideVec)
        {
            procDir.AssertNotZeroVector(nameof(procDir));

            this.MainElem = elem;
            // procDir is snapped to the element's front or its reverse, whichever it points closer
            // to; a perpendicular procDir counts as the front.
            if (procDir.IsPerpendicularTo(this.ElemSelfFront))
            {
                this.ProcessDirection = this.ElemSelfFront;
            }
            else if (procDir.AngleTo(this.ElemSelfFront).LessThan(Math.PI / 2))
            {
                this.ProcessDirection = this.ElemSelfFront;
            }
            else if (procDir.AngleTo(this.ElemSelfFront).GreaterThan(Math.PI / 2))
            {
                this.ProcessDirection = -1 * this.ElemSelfFront;
            }

            this.BendVector = GetBendVector(sideVec);
            this.CenterOffset = Math.Abs(offset);

            this.AngleRad = AngleUtils.ToAcute(angle);

            if (this.AngleRad.AlmostEquals(0))
            {
                // A folded angle of zero, e.g. from an input of π, is treated as a right angle.
                this.AngleRad = Math.PI / 2;
            }

            this.Start = start;
            // The offset point lies offset·cot(AngleRad) along ProcessDirection and offset along
            // BendVector; e.g. offset 1 at π/4 gives 1 forward and 1 sideways, while π/2 gives a
            // purely sideways step.
            this.StartOffset = start + this.ProcessDirection *
                (offset * Math.Cos(this.AngleRad) / Math.Sin(this.AngleRad)) +
                this.BendVector * offset;
        }

        public override void Execute()
        {
            var doc = this.MainElem.Document;

            MEPCurve curveOrigin = null;
            MEPCurve curveMiddle = null;

            var res = MainElem.BreakMepCurve(this.Start);
            // Second is taken as the piece ahead when processing along the front, and First when
            // processing against it.
            if (ProcessDirection.IsSameDirectionAs(ElemSelfFront))
            {
                curveOrigin = res.First;
                curveMiddle = res.Second;
            }
            else if (ProcessDirection.IsOppositeDirection(ElemSelfFront))
            {
                curveOrigin = res.Second;
                curveMiddle = res.First;
            }

            // The forward piece is aligned so that its end at Start moves to StartOffset.
            curveMiddle = RectifyOffsetElem(curveMiddle, curveOrigin, this.Start, this.StartOffset);

            // The connecting segment is built by CopyMepCurve from curveOrigin between Start and
            // StartOffset.
            var curveOffset = MepCurveExt.CopyMepCurve(curveOrigin, Start, StartOffset);

            using (var subtrans = new SubTransaction(doc))
            {
                subtrans.Start();

                try
                {
                    // For each curve, the elbow receives the direction from that curve's middle
                    // point toward the shared joint.
                    var elbow = new ElbowObtuse(curveOrigin, curveOffset,
                        Start - curveOrigin.MiddlePoint(), Start - curveOffset.MiddlePoint());
                    elbow.Execute();
                    var elbow1 = new ElbowObtuse(curveOffset, curveMiddle,
                        StartOffset - curveOffset.MiddlePoint(), StartOffset - curveMiddle.MiddlePoint());
                    elbow1.Execute();

                    subtrans.Commit();
                }
                catch (ValidMepCurveException)
                {
                    subtrans.RollBack();
                    throw;
                }
            }
        }
    }
}
