/*
 * Abstract base for tee connections built from two master curves and one slave curve. Subclasses
 * fill in the stored element ids and connection directions. The static helpers then work on a
 * placed tee fitting and its curves. ReconnectTee joins a curve to the tee connector that faces
 * it. BreakTeeMaster splits a master where the slave meets it. RectifyTeeBranchAngle and
 * RectifyTeeLocation turn the branch connector and slide the tee so the branch lines up with the
 * slave. Each change is followed by Document.Regenerate, so later geometry reads see the updated
 * model.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using Wintellect.PowerCollections;

namespace Connection
{
    /// <summary>
    ///     T形三通连接
    /// </summary>
    public abstract class TeeBase : ConnectionBase
    {
        /// <summary>
        ///     T型三通的构造函数，两个主管及一个从管
        /// </summary>
        /// <param name="inputElems">主管1，主管2，从管，顺序不可变</param>
        /// <exception cref="ArgumentException"></exception>
        protected TeeBase(params MEPCurve[] inputElems) : base(inputElems)
        {
        }

        /// <summary>
        /// </summary>
        public ElementId MasterId1 { get; protected set; }

        /// <summary>
        /// </summary>
        public ElementId MasterId2 { get; protected set; }

        /// <summary>
        /// </summary>
        public ElementId SlaveId { get; protected set; }

        /// <summary>
        /// </summary>
        public XYZ MasterConnZ1 { get; protected set; }

        /// <summary>
        /// </summary>
        public XYZ MasterConnZ2 { get; protected set; }

        /// <summary>
        /// </summary>
        public XYZ SlaveConnZ { get; protected set; }

        /// <summary>
        ///     从不是断开方向的首个连接件D连向连接方向的最近连接方向为-x*连接方向的管线b
        /// </summary>
        /// <param name="tee">管件</param>
        /// <param name="elem">对应连接件的管线</param>
        /// <param name="elemConnZ">要连接的管线到主管线的连接方向</param>
        protected static FamilyInstance ReconnectTee(FamilyInstance tee, MEPCurve elem, XYZ elemConnZ)
        {
            // Takes the curve's connector facing elemConnZ and the tee connector facing the
            // opposite way, so the two connectors face each other.
            var connector1 = elem.GetConnectorByVector(elemConnZ);
            var connector2 = tee.GetConnectorByVector(-elemConnZ);
            // When the pair is already joined nothing is created and null is returned, so callers
            // must allow for a null result.
            if (!connector1.IsConnectedTo(connector2))
            {
                var result = tee.Document.Create.NewTransitionFitting(connector1, connector2);
                return result;
            }
            return null;
        }


        /// <summary>
        /// </summary>
        /// <param name="masElem"></param>
        /// <param name="slaElem"></param>
        protected static Pair<ElementId, ElementId> BreakTeeMaster(MEPCurve masElem, MEPCurve slaElem)
        {
            // Only a pair that IsCenterT accepts, measured with outside sizes, can be broken;
            // every other pair falls through to the exception below.
            if (masElem.IsCenterT(slaElem, SizeType.Outside))
            {
                // Only the first of the overlap points between the two centerlines is used as the
                // cut point.
                var breakPoint = masElem.GetLine().GetOverlapedPoints(slaElem.GetLine());
                var mepCurvePair = masElem.BreakMepCurve(breakPoint.First);
                // Ids are returned instead of the curve objects, so callers can fetch the two
                // halves again after later document changes.
                return new Pair<ElementId, ElementId>(mepCurvePair.First.Id, mepCurvePair.Second.Id);
            }
            throw new InvalidOperationException("执行二管三通打断干管操作时无法求出打断点");
        }

        /// <summary>
        /// </summary>
        /// <param name="tee"></param>
        /// <param name="masterZ"></param>
        /// <param name="slaveZ"></param>
        protected static void RectifyTeeBranchAngle(FamilyInstance tee, XYZ masterZ, XYZ slaveZ)
        {
            // The branch connector is the tee connector facing against slaveZ, that is, back
            // toward the slave.
            var branchCon = tee.GetConnectorByVector(-slaveZ);
            var angle = AngleUtils.ToAcute2(masterZ.AngleTo(slaveZ));
            // A right angle, within 1e-9 radians, needs no change, so the method returns without
            // touching the fitting.
            if (!angle.AlmostEquals(Math.PI / 2, 1e-9))
            {
                branchCon.SetAngle(angle);
                // Regenerate is needed before BasisZ is read; otherwise the check below would
                // still see the old connector direction.
                tee.Document.Regenerate();
                if (!branchCon.BasisZ().IsParallelTo(slaveZ, 0.0017453292519943279))
                {
                    // 二管三通部分斜接时三通管件的夹角可能翻转
                    branchCon.SetAngle(Math.PI - angle);
                    tee.Document.Regenerate();
                    // The same parallel tolerance is applied; when both angles fail the method
                    // throws instead of leaving a misaligned tee.
                    if (!branchCon.BasisZ().IsParallelTo(slaveZ, 0.0017453292519943279))
                        throw new InvalidOperationException(@"Tee型三通管件的支管连接件在向两个方向尝试扭转角度之后仍然无法与从管平行。");
                }
            }
        }

        /// <summary>
        ///     移动二管三通工况下放置于主管与从管重叠部分的三通管件，使其位于主管上。
        /// </summary>
        /// <param name="tee">管件</param>
        /// <param name="masElem">主管</param>
        /// <param name="slaElem">从管</param>
        /// <param name="slaConnZ"></param>
        protected static void RectifyTeeLocation(FamilyInstance tee, MEPCurve masElem, MEPCurve slaElem, XYZ slaConnZ)
        {
            //获取包含管线的平面
            //获取拉线的连接件
            //获取拉线的平面投影线
            //获取管件连接件的平面投影线
            //作管件连接件的平行线获取包含管线的平面和管件连接件的平面投影线求交点
            //移动
            var plane = masElem.GetLine().GetCoplanarPlane(slaElem.GetLine());
            // Uses the tee connector that faces against slaConnZ, the side where the slave
            // attaches.
            var connector = tee.GetConnectorByVector(-slaConnZ);
            var localLine = slaElem.GetLine().Project(plane).GetUnbound();
            var teeConLine = Line.CreateUnbound(connector.Origin, connector.BasisZ()).Project(plane);
            // teeLine runs through the connector along the master direction, so the move computed
            // below stays parallel to the master.
            var teeLine = Line.CreateUnbound(connector.Origin, masElem.GetDirectionVector()).Project(plane);
            // The offset is where the slave's projected line crosses teeLine, minus where the
            // connector axis crosses it. Example: crossings 5 and 2 along teeLine move the tee by
            // 3 along the master.
            var distance = localLine.UnboundIntersect(teeLine) - teeConLine.UnboundIntersect(teeLine);
            ElementTransformUtils.MoveElement(tee.Document, tee.Id, distance);
            tee.Document.Regenerate();
        }
    }
}
