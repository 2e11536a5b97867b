/*
 * Builds tee connections between MEP curves: subclasses fill in the ids of two mains and one
 * branch and their connector directions, and static helpers edit the Revit document directly.
 * BreakTeeMaster splits a main where the branch centerline meets it. ReconnectTee joins a curve to
 * the tee connector facing it. RectifyTeeBranchAngle turns the branch connector to match the
 * branch, and RectifyTeeLocation slides the tee so its branch axis lies on the branch centerline;
 * both regenerate the document so later geometry reads see their changes.
 */
using System;
using System.Windows.Media.Media3D;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using Wintellect.PowerCollections;

namespace MepConnection
{
    public abstract class TeeBase : ConnectionBase
    {
        protected TeeBase(params MEPCurve[] inputElems) : base(inputElems)
        {
        }

        /// <summary>
        /// Subclass constructors set these; in three-pipe tees MasterId1 and MasterId2 hold the two
        /// mains and SlaveId holds the branch.
        /// </summary>
        public ElementId MasterId1 { get; protected set; }
        public ElementId MasterId2 { get; protected set; }
        public ElementId SlaveId { get; protected set; }

        public XYZ MasterConnZ1 { get; protected set; }
        public XYZ MasterConnZ2 { get; protected set; }
        public XYZ SlaveConnZ { get; protected set; }

        protected static FamilyInstance ReconnectTee(FamilyInstance tee, MEPCurve elem, XYZ elemConnZ)
        {
            // The curve's connector is chosen by elemConnZ and the tee's by the opposite vector,
            // so the two connectors face each other; if they are already connected, no fitting is
            // made and null is returned.
            var elemConn = elem.GetConnectorByVector(elemConnZ);
            var teeConn = tee.GetConnectorByVector(-elemConnZ);
            if (elemConn.IsConnectedTo(teeConn))
            {
                return null;
            }

            return tee.Document.Create.NewTransitionFitting(elemConn, teeConn);
        }

        /// <summary>
        /// 破坏某主管方向上的中心线连接关系
        /// </summary>
        protected static Pair<ElementId, ElementId> BreakTeeMaster(MEPCurve masElem, MEPCurve slaElem)
        {
            // Only a branch that meets the main's centerline in a T is handled; every other case
            // ends in the exception below.
            if (masElem.IsCenterT(slaElem))
            {
                var masLine = masElem.GetLine();
                var slaLine = slaElem.GetLine();
                var overlappedPoints = masLine.GetOverlappedPoints(slaLine, Constants.AngleTolerance);
                // The first point of the pair found between the two centerlines becomes the split
                // point on the main, and the ids of the two resulting pieces are returned.
                var masterSplitPoint = overlappedPoints.First;
                var result = masElem.BreakMepCurve(masterSplitPoint);
                return new Pair<ElementId, ElementId>(result.First.Id, result.Second.Id);
            }

            throw new InvalidOperationException("执行二管三通打断干管操作时无法求出打断点");
        }

        protected static void RectifyTeeBranchAngle(FamilyInstance tee, XYZ masterZ, XYZ slaveZ)
        {
            // The branch connector is the one facing against slaveZ, toward the branch curve.
            var branchConn = tee.GetConnectorByVector(-slaveZ);

            double angle = masterZ.AngleTo(slaveZ).ToAcute2();
            if (!angle.AlmostEquals(System.Math.PI / 2.0)) // 如果夹角不是 90°
            {
                // For example, an angle of 60° is tried first; if the connector axis is then not
                // parallel to the branch, 180° − 60° = 120° is tried.
                branchConn.SetAngle(angle);
                // Regenerate makes BasisZ reflect the new angle before the parallel test reads it.
                tee.Document.Regenerate();

                // 尝试支管正方向的角度
                if (!branchConn.BasisZ().IsParallelTo(slaveZ))
                {
                    // 翻转方向再调节
                    branchConn.SetAngle(System.Math.PI - angle);
                    tee.Document.Regenerate();
                }

                if (!branchConn.BasisZ().IsParallelTo(slaveZ))
                {
                    throw new InvalidOperationException("Tee型三通管件的支管连接件在向两个方向尝试扭转角度之后仍然无法与从管平行。");
                }
            }
        }

        protected static void RectifyTeeLocation(FamilyInstance tee, MEPCurve masElem, MEPCurve slaElem, XYZ slaConnZ)
        {
            var masterPlane = masElem.GetLine().GetCoplanarPlane(slaElem.GetLine());
            var branchConn = tee.GetConnectorByVector(-slaConnZ);

            // The branch centerline, the tee's branch axis and a line through the branch connector
            // along the main are all projected onto the plane of the two centerlines.
            var slaveLine = slaElem.GetLine().Project(masterPlane).GetUnbound();
            var branchLine = Line.CreateUnbound(branchConn.Origin, branchConn.BasisZ()).Project(masterPlane);
            var masLine = Line.CreateUnbound(branchConn.Origin, masElem.GetDirectionVector()).Project(masterPlane);

            // Each of the first two lines is intersected with the main-direction line, and the
            // difference of those points is the shift along the main that puts the branch axis on
            // the branch centerline.
            var branchVectorOnMasterPlane =
                slaveLine.GetOverlappedPoints(masLine, 0.0001745329251994328).First
                - branchLine.GetOverlappedPoints(masLine, 0.0001745329251994328).First;

            ElementTransformUtils.MoveElement(tee.Document, tee.Id, branchVectorOnMasterPlane);

            tee.Document.Regenerate();
        }
    }
}
