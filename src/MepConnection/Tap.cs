/*
 * Connects a branch duct or pipe to a main run with a tap fitting inside Revit sub-transactions.
 * TapTwoBase records the two element ids and the branch-to-main direction at construction, and
 * offers Test90TapSize, which measures a right-angle takeoff on temporary copies and then rolls
 * them back. TapTwo taps a perpendicular branch directly; otherwise it tries TapTilt and, if that
 * insert fails, builds a short transition segment with a tap on one end and an obtuse elbow on the
 * other. TapTwoClimbElbow handles branches whose centerline is offset from the main by adding a
 * riser segment, and TapTwoConnection tries that climb first and falls back to TapTwo. Before each
 * stage both curves are looked up again by id, so each stage works on the document as the previous
 * commit or rollback left it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Common;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using RevitCommon;

namespace MepConnection
{
    /// <summary>
    /// 接头连接
    /// </summary>
    public sealed class TapTwo : TapTwoBase
    {
        public TapTwo(MEPCurve master, MEPCurve slave) : base(master, slave)
        {
        }

        /// <summary>
        /// Returns every fitting and helper segment created, in creation order; the outer
        /// sub-transaction is committed only after one of the branches below has committed its own
        /// nested sub-transaction.
        /// </summary>
        public override IEnumerable<Element> Execute()
        {
            var eles = new List<Element>();

            MEPCurve masElem = null;
            MEPCurve slaElem = null;
            var flag = true;
            using (var subTrans = new SubTransaction(Doc))
            {
                subTrans.Start();

                TryGetMepCurve(MasterId, out masElem);
                TryGetMepCurve(SlaveId, out slaElem);

                // The branch direction is captured before any fitting is inserted, so
                // ValidMepCurve can later be given the orientation the branch had originally.
                var directMas = masElem.GetDirectionVector().Normalize();
                var directSla = slaElem.GetDirectionVector().Normalize();

                // A branch whose centerline is not perpendicular to the main first goes through
                // the tilt attempt, then possibly the transition-segment fallback.
                if (!masElem.IsCenterPerpendicularTo(slaElem))
                {
                    using (var subTrans2 = new SubTransaction(Doc))
                    {
                        subTrans2.Start();

                        TryGetMepCurve(MasterId, out masElem);
                        TryGetMepCurve(SlaveId, out slaElem);
                        //非正交变换到正交
                        try
                        {
                            var c = new TapTilt(masElem, slaElem);
                            var ele = c.Execute();

                            // The branch is checked against its original direction before the
                            // commit, so an exception here leaves subTrans2 uncommitted.
                            ValidMepCurve(slaElem, directSla);

                            subTrans2.Commit();

                            eles.AddRange(ele);

                            flag = false;
                        }
                        catch (FailedInsertMepFittingException)
                        {
                            // Rolling back removes any fitting the failed tilt attempt created,
                            // and clearing the list keeps deleted elements out of the result; flag
                            // stays true so the fallback below runs.
                            subTrans2.RollBack();
                            
                            eles.Clear();

                            flag = true;
                        }
                    }

                    if (flag)
                    {
                        using (var subTrans3 = new SubTransaction(Doc))
                        {
                            subTrans3.Start();
                            TryGetMepCurve(MasterId, out masElem);
                            TryGetMepCurve(SlaveId, out slaElem);
                            //直接启用大接头大小

                            var vecSide = masElem.IsRound() ? masElem.GetRoundSideVector(-SlaveConnZ) : masElem.GetSideVector(-SlaveConnZ);
                            // sizeJoinerTap is the room a right-angle tap takes from the main's
                            // centerline; sizeJoiner is how far the elbow extends along vecSide.
                            double sizeJoinerTap;

                            double sizeJoiner;

                            // Both measurements insert temporary geometry and end in RollBack, so
                            // only the two numbers survive and the document is unchanged when the
                            // real connection is built.
                            using (var insertTrans = new SubTransaction(Doc))
                            {
                                insertTrans.Start();
                                sizeJoinerTap = Test90TapSize(masElem, slaElem, vecSide);
                                insertTrans.RollBack();


                                insertTrans.Start();                                    
                                // The curves are fetched again because the first rollback
                                // discarded the state the earlier references were read from.
                                TryGetMepCurve(MasterId, out masElem);
                                TryGetMepCurve(SlaveId, out slaElem);

                                var connSla = slaElem.GetConnectorByVector(SlaveConnZ, ConnectorType.End);
                                // The temporary copy starts at the branch end facing the main and
                                // runs TEMP_LINE_LENGTH against vecSide, giving TestElbowSize a
                                // segment to bend onto.
                                var mepSla = slaElem.CopyMepCurve(connSla.Origin, connSla.Origin - vecSide * TEMP_LINE_LENGTH);

                                var elbowPoints = TestElbowSize(mepSla, slaElem, vecSide, SlaveConnZ);

                                // Only the component along the unit side vector counts: with
                                // points differing by (0.5, 0, 0.2) and vecSide along X,
                                // sizeJoiner is 0.5.
                                sizeJoiner = (elbowPoints.Second - elbowPoints.First).DotProduct(vecSide.Normalize());
                                insertTrans.RollBack();
                            }

                            TryGetMepCurve(MasterId, out masElem);
                            TryGetMepCurve(SlaveId, out slaElem);
                            var connector = slaElem.GetConnectorByVector(SlaveConnZ, ConnectorType.End);

                            // The requested length adds both measured fitting sizes to
                            // SHORT_LENGTH, so the segment can take the tap on one end and the
                            // elbow on the other.
                            var line = CalcShortLine(masElem, slaElem, vecSide, SHORT_LENGTH + sizeJoinerTap + sizeJoiner);

                            // The transition segment is a copy of the branch, so it has the
                            // branch's type and section, laid along the computed line.
                            var mep = slaElem.CopyMepCurve(line);

                            //===========这里需要偏移一定距离再旋转生成弯头============
                            var tilt = new TapPerpendicular(masElem, mep);
                            // The new segment meets the main at a right angle, so the
                            // perpendicular tap can be used on it even though the original branch
                            // is tilted.
                            var ele = tilt.Execute();

                            eles.AddRange(ele);


                            // The obtuse elbow joins the original branch end that faces the main
                            // to the transition segment, turning toward vecSide.
                            var joiner = new ElbowObtuse(slaElem, mep, SlaveConnZ, vecSide);
                            ele = joiner.Execute();

                            eles.AddRange(ele);

                            // The transition segment is returned together with the fittings
                            // because it is a new element as well.
                            eles.Add(mep);

                            subTrans3.Commit();

                            flag = false;
                        }

                    }
                }
                else
                {
                    using (var subTrans4 = new SubTransaction(Doc))
                    {
                        subTrans4.Start();
                        TryGetMepCurve(MasterId, out masElem);
                        TryGetMepCurve(SlaveId, out slaElem);

                        //转到垂直条件
                        var c = new TapPerpendicular(masElem, slaElem);
                        // A branch already perpendicular to the main is tapped directly, with no
                        // helper segment.
                        var ele = c.Execute();

                        ValidMepCurve(slaElem, directSla);
                        subTrans4.Commit();

                        eles.AddRange(ele);

                        flag = false;
                    }
                }

                subTrans.Commit();
            }

            return eles;
        }
    }

    /// <summary>
    /// 风管转换接头连接基类
    /// </summary>
    public abstract partial class TapTwoBase : ConnectionBase
    {
        /// <summary>
        /// Ids are stored instead of element references; each stage resolves them again with
        /// TryGetMepCurve after sub-transactions have been committed or rolled back.
        /// </summary>
        public ElementId MasterId { get; protected set; }

        public ElementId SlaveId { get; protected set; }

        public XYZ SlaveConnZ { get; protected set; }

        /// <summary>
        /// The first curve is the main run and the second the branch; SlaveConnZ points from the
        /// branch toward the main.
        /// </summary>
        protected TapTwoBase(MEPCurve master, MEPCurve slave) : base(master, slave)
        {
            MasterId = master.Id;
            SlaveId = slave.Id;
            SlaveConnZ = GetSlaveConnZ(master, slave);
        }

        /// <summary>
        /// Returns the distance from the main's centerline to the branch end once a right-angle
        /// takeoff is inserted, measured on throwaway copies; if insertion throws, it falls back to
        /// an estimate from the outside section sizes.
        /// </summary>
        protected static double Test90TapSize(MEPCurve masElem, MEPCurve slaElem, XYZ proj)
        {
            var meps = new[] { masElem, slaElem };
            meps.AssertRegularMeps();
            ((IEnumerable<Element>)meps).AssertSameDocument();
            ((IEnumerable<Element>)meps).AssertDifferentElement();
            meps.AssertConsitentType();
            meps.AssertUnpinned();

            masElem.AssertOrthogonal(slaElem);

            //主从管道类型不符合要求抛出异常
            if (!(masElem is Duct || masElem is Pipe))
                throw new InvalidOperationException("接头连接只支持风管和管道");

            //主从风管或者管道平行抛出异常
            if (masElem.IsCenterParallelTo(slaElem))
                throw new InvalidOperationException("接头连接不支持平行的管线");

            proj.AssertNotZeroVector(nameof(proj));

            var sizeJoinerTap = 0.0;
            using (var sub = new SubTransaction(masElem.Document))
            {
                sub.Start();
                var doc = masElem.Document;
                try
                {
                    // The main's copy runs along X from -LONG_LENGTH/2 to +LONG_LENGTH and the
                    // branch's copy rises along Y from the origin, so the branch end at the origin
                    // sits on the main's centerline.
                    var horizontalLine = Line.CreateBound(XYZ.Zero - XYZ.BasisX * LONG_LENGTH / 2, XYZ.Zero + XYZ.BasisX * LONG_LENGTH);
                    var verticalLine = Line.CreateBound(XYZ.Zero, XYZ.BasisY * LONG_LENGTH);

                    var mep1 = masElem.CopyMepCurve(horizontalLine);
                    var mep2 = slaElem.CopyMepCurve(verticalLine);

                    //imaginary mep's connector
                    var imaginaryMepConn = mep2.GetConnectorByVector(-XYZ.BasisY, ConnectorType.End);
                    // The branch connector facing -Y is the one at the origin, on the main; the
                    // takeoff is inserted there.
                    doc.Create.NewTakeoffFitting(imaginaryMepConn, mep1);
                    // Regenerating updates the connector position after the takeoff fitting is
                    // placed, so the distance below reflects the fitting.
                    doc.Regenerate();

                    // If the takeoff leaves the branch connector 0.8 from the main's centerline,
                    // the measured size is 0.8.
                    sizeJoinerTap = imaginaryMepConn.Origin.DistanceTo(mep1.GetLine());
                }
                catch (Exception)
                {
                    // vertiSla is normal to the plane of both curves; the two cross products give
                    // each curve's in-plane axis across its run, and these axes are used to read
                    // the section sizes.
                    var vertiSla = masElem.GetDirectionVector().CrossProduct(slaElem.GetDirectionVector()).Normalize();
                    var vertiMas1 = vertiSla.CrossProduct(masElem.GetDirectionVector());
                    var vertiMas2 = vertiSla.CrossProduct(slaElem.GetDirectionVector());
                    var h1 = masElem.GetSectionSize(vertiSla, vertiMas1, SizeType.Outside);
                    var h2 = slaElem.GetSectionSize(vertiSla, vertiMas2, SizeType.Outside);
                    // Fallback estimate: half the main's Item2 plus the full branch Item2, e.g.
                    // 1.0 and 0.5 give 1.0.
                    sizeJoinerTap = h1.Item2 / 2 + h2.Item2;
                }
                finally
                {
                    // The rollback runs on both the success and the fallback path, so the copies
                    // and the takeoff never remain in the document.
                    sub.RollBack();
                }

            }


            return sizeJoinerTap;
        }
    }

    /// <summary>
    /// 爬升接头
    /// </summary>
    public sealed class TapTwoClimbElbow : TapTwoBase
    {
        private readonly double _yawAngle;

        private readonly XYZ _droopDirection;

        public TapTwoClimbElbow(MEPCurve master, MEPCurve slave, double angle = Math.PI / 2) : base(master, slave)
        {
            master.AssertOrthogonal(slave);

            // The angle is normalized by ToAcute2 before being stored for round-to-round climbs.
            angle = angle.ToAcute2();

            MEPCurve masterElement = null;
            MEPCurve slaveElement = null;
            TryGetMepCurve(MasterId, out masterElement);
            TryGetMepCurve(SlaveId, out slaveElement);

            var line = masterElement.GetLine();
            var line1 = slaveElement.GetLine();

            var result = line.GetOverlappedPoints(line1, 0.0001745329251994328);

            // 起始点与终点之间的向量
            var connectVector = result.First - result.Second;

            // The climb is only built when the offset between the two centerlines exceeds
            // SHORT_LENGTH; otherwise the constructor throws.
            if (connectVector.GetLength().GreaterThan(SHORT_LENGTH))
            {
               //垂直爬升
                if (masterElement.IsCenterPerpendicularTo(slaveElement))
                {
                    if (masterElement.IsRound() && slaveElement.IsRound())
                    {
                        // _yawAngle is assigned before the rotation because ClimbAngle reads it;
                        // the requested angle is kept only when both curves are round and
                        // perpendicular, and every other accepted case uses a right angle.
                        _yawAngle = angle;
                        _droopDirection = SlaveConnZ.RotateTo(connectVector, ClimbAngle);
                    }
                    else
                    {
                        _yawAngle = Math.PI / 2;
                        _droopDirection = SlaveConnZ.RotateTo(connectVector, ClimbAngle);
                    }
                }
                else if (slaveElement.IsRound())
                {
                    _yawAngle = Math.PI / 2;
                    _droopDirection = SlaveConnZ.RotateTo(connectVector, ClimbAngle);
                }
                else
                {
                    // A non-perpendicular pair is accepted only when the branch is round; any
                    // other shape combination throws.
                    throw new InvalidOperationException("主从管不垂直且从管不是圆管，不能生成接头贯通连接");
                }
            }
            else
            {
                throw new InvalidOperationException("主从管中心线太过接近，不能生成接头贯通连接");
            }
        }

        public double ClimbAngle => _yawAngle;

        public XYZ ClimbConnZ => _droopDirection;

        /// <summary>
        /// Builds a riser from the main toward the branch line, taps it to the main, then elbows it
        /// onto the branch; everything is committed in one sub-transaction.
        /// </summary>
        public override IEnumerable<Element> Execute()
        {
            var eles = new List<Element>();
            MEPCurve masElem = null;
            MEPCurve slaElem = null;
            MEPCurve temp = null;

            using (var subTrans = new SubTransaction(Doc))
                {
                    subTrans.Start();
                    try
                    {
                        TryGetMepCurve(MasterId, out masElem);
                        TryGetMepCurve(SlaveId, out slaElem);
                        var directMas = masElem.GetDirectionVector().Normalize();
                        var directSla = slaElem.GetDirectionVector().Normalize();

                        var plane = PlaneRevit.CreateByNormalAndOrigin(SlaveConnZ.CrossProduct(ClimbConnZ), slaElem.Midpoint());
                        var result = masElem.GetLine().GetOverlappedPoints(slaElem.GetLine(), 0.0001745329251994328);

                        var maxi = result.First;
                        //定义弯头终点
                        var end = Line.CreateUnbound(maxi, ClimbConnZ).GetOverlappedPoints(slaElem.GetLine(), 0.0001745329251994328).First;
                        
                        // The riser is a copy of the branch, so the tap and the elbow join pieces
                        // of the same type and size.
                        temp = slaElem.CopyMepCurve(maxi, end);

                        // 临时立管的方向
                        var tempDir = temp.GetDirectionVector().Normalize();

                        //连接过度直段
                        var tap = new TapPerpendicular(masElem, temp);
                        var ele = tap.Execute();

                        // The riser's direction is checked after the tap and again after the
                        // elbow, since both fittings attach to it.
                        ValidMepCurve(temp, tempDir);

                        eles.AddRange(ele);

                        //连接弯头
                        var elbow = new ElbowObtuse(slaElem, temp, SlaveConnZ, -ClimbConnZ);
                        // The elbow turns from SlaveConnZ onto -ClimbConnZ, back along the riser
                        // toward the branch.
                        ele = elbow.Execute();

                        ValidMepCurve(temp, tempDir);
                        ValidMepCurve(slaElem, directSla);

                        eles.AddRange(ele);

                        eles.Add(temp);

                        subTrans.Commit();

                        // Commit happens before the return inside the using block, so the caller
                        // receives committed elements.
                        return eles;
                    }
                    catch (Autodesk.Revit.Exceptions.InvalidOperationException e)
                        when (e.Message.ToLower().Contains("failed to insert"))
                    {
                        // Revit insertion failures are recognized by a case-insensitive message
                        // match and rethrown as FailedInsertMepFittingException; any other
                        // exception propagates unchanged.
                        throw new FailedInsertMepFittingException(e);
                    }
                    catch
                    {
                        throw;
                    }
                }
            }
    }

    /// <summary>
    /// 通用接头(爬升)
    /// </summary>
    public sealed class TapTwoConnection : TapTwoBase
    {
        private readonly double _yawAngle;

        private readonly XYZ _droopDirection;

        /// <summary>
        /// Uses the same climb rules as TapTwoClimbElbow, but instead of throwing it stores a zero
        /// climb direction, which Execute treats as no climb.
        /// </summary>
        public TapTwoConnection(MEPCurve master, MEPCurve slave, double angle = Math.PI / 2)
            : base(master, slave)
        {
            angle = angle.ToAcute2();

            MEPCurve masterElement = null;
            MEPCurve slaveElement = null;

            TryGetMepCurve(MasterId, out masterElement);
            TryGetMepCurve(SlaveId, out slaveElement);

            var line = masterElement.GetLine();
            var line1 = slaveElement.GetLine();

            var result = line.GetOverlappedPoints(line1, 0.0001745329251994328);

            // 起始点与终点之间的向量
            var connectVector = result.First - result.Second;

            if (connectVector.GetLength().GreaterThan(SHORT_LENGTH))
            {
                // 垂直爬升
                if (masterElement.IsCenterPerpendicularTo(slaveElement))
                {
                    if (masterElement.IsRound() && slaveElement.IsRound())
                    {
                        _yawAngle = angle;
                        _droopDirection = SlaveConnZ.RotateTo(connectVector, ClimbAngle);
                    }
                    else
                    {
                        _yawAngle = Math.PI / 2;
                        _droopDirection = SlaveConnZ.RotateTo(connectVector, ClimbAngle);
                    }
                }
                else if (slaveElement.IsRound())
                {
                    _yawAngle = Math.PI / 2;
                    _droopDirection = SlaveConnZ.RotateTo(connectVector, ClimbAngle);
                }
                else
                {
                    // A zero direction and zero angle mark the pair as unsuitable for a climb, in
                    // the same way as the too-close case below.
                    _yawAngle = 0;
                    _droopDirection = XYZ.Zero;
                }
            }
            else
            {
                _yawAngle = 0;
                _droopDirection = XYZ.Zero;
            }
        }

        public double ClimbAngle => _yawAngle;

        public XYZ ClimbConnZ => _droopDirection;

        public override IEnumerable<Element> Execute()
        {
            var eles = new List<Element>();
            MEPCurve masElem = null;
            MEPCurve slaElem = null;

            using (var subTrans = new SubTransaction(Doc))
                {
                    subTrans.Start();

                    TryGetMepCurve(MasterId, out masElem);
                    TryGetMepCurve(SlaveId, out slaElem);
                    var directMas = masElem.GetDirectionVector().Normalize();
                    var directSla = slaElem.GetDirectionVector().Normalize();

                    var flag = true;
                    // The climb is attempted only when the constructor produced a direction.
                    if (!ClimbConnZ.IsZeroLength())
                    {
                        using (var subTrans1 = new SubTransaction(Doc))
                        {
                            subTrans1.Start();
                            TryGetMepCurve(MasterId, out masElem);
                            TryGetMepCurve(SlaveId, out slaElem);
                            //垂直爬升图形
                            try
                            {
                                // ClimbAngle is passed on so the climb elbow rebuilds the same
                                // angle from the freshly fetched curves.
                                var c = new TapTwoClimbElbow(masElem, slaElem, ClimbAngle);
                                var ele = c.Execute();

                                ValidMepCurve(slaElem, directSla);

                                subTrans1.Commit();

                                eles.AddRange(ele);

                                flag = false;
                            }
                            catch (MepCurveException)
                            {
                                // A failed climb is rolled back and the list emptied, so the
                                // TapTwo fallback starts from the untouched pair.
                                subTrans1.RollBack();

                                eles.Clear();

                                flag = true;
                            }
                        }
                    }
                    else
                    {
                        flag = true;
                    }

                    if (flag)
                    {
                        using (var subTrans2 = new SubTransaction(Doc))
                        {
                            subTrans2.Start();
                            TryGetMepCurve(MasterId, out masElem);
                            TryGetMepCurve(SlaveId, out slaElem);

                            //领取普通接头
                            var c = new TapTwo(masElem, slaElem);
                            var ele = c.Execute();
                            subTrans2.Commit();

                            eles.AddRange(ele);

                            flag = false;
                        }
                    }

                    // The outer commit covers whichever path succeeded; the result holds only
                    // elements from that path.
                    subTrans.Commit();
                }
            

            return eles;
        }
    }
}
