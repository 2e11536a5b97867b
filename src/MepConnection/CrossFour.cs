/*
 * Joins four curves that form two perpendicular parallel pairs with one cross fitting, then turns
 * it into a tee or an elbow when some curves fail IsMepCurveValid afterwards. Execute first builds
 * the cross on temporary copies laid along each curve's own centerline, so the pairs may sit at
 * different heights. If that fails, it uses copies that all start from one shared point. Each
 * original curve is then reconnected to the cross and checked against its starting direction.
 * Which curves pass decides whether the cross stays, becomes a tee through TeeThreePerpendicular,
 * or becomes an elbow through ElbowObtuse. Every step runs inside nested sub-transactions of one
 * outer sub-transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Common;
using RevitCommon;
using Wintellect.PowerCollections;

namespace MepConnection
{
    /// <summary>
    /// CrossFourConnection.Execute falls back to this class when its double-tee route fails; the
    /// ids and connector directions used here are set by that base constructor.
    /// </summary>
    public sealed class CrossFour : CrossFourConnection
    {
        public CrossFour(MEPCurve elem1, MEPCurve elem2, MEPCurve elem3, MEPCurve elem4) : base(
            elem1, elem2, elem3, elem4)
        {
            // This check runs after the base constructor has sorted the curves into pairs and set
            // their directions. A master and slave direction that are not perpendicular within
            // ANGLE_TOLERANCE stop construction before any model change.
            if (!MasterConnZ1.IsPerpendicularTo(SlaveConnZ1, ANGLE_TOLERANCE))
            {
                throw new NotSupportedException("四管四通连接必须传入两对相互垂直的平行管线对。");
            }
        }

        public override IEnumerable<Element> Execute()
        {
            var result = new List<Element>();

            MEPCurve master, master2, slave, slave2;
            master = master2 = slave = slave2 = null;
            FamilyInstance crossFitting = null;

            using (var trans = new SubTransaction(Doc))
            {
                trans.Start();

                // The curves are resolved from their stored ids here, and again after each
                // rollback below, so later steps work from the ids rather than from objects held
                // across sub-transactions.
                TryGetMepCurve(MasterId1, ref master);
                TryGetMepCurve(MasterId2, ref master2);
                TryGetMepCurve(SlaveId1, ref slave);
                TryGetMepCurve(SlaveId2, ref slave2);
                // The original directions are captured before any fitting is placed, so
                // IsMepCurveValid can later compare each curve with how it ran at the start.
                var masterDir1 = master.GetDirectionVector().Normalize();
                var masterDir2 = master2.GetDirectionVector().Normalize();
                var slaveDir1 = slave.GetDirectionVector().Normalize();
                var slaveDir2 = slave2.GetDirectionVector().Normalize();

                // A pair of points relating the first master's line to the first slave's line.
                // First serves both master corners and Second both slave corners, while the
                // fallback attempt uses First for all four.
                var projectedPair = master.GetLine().GetOverlappedPoints(slave.GetLine());
                var needRetry = true;

                #region 创建需要容许高度修正的四通

                // First attempt: each corner is projected onto its own curve's unbounded line, so
                // masters and slaves keep their own centerline heights and the cross must absorb
                // any vertical offset between them.
                using (var tempTran = new SubTransaction(Doc))
                {
                    tempTran.Start();

                    var corner1 = projectedPair.First.UnboundProject(master.GetLine());
                    var corner2 = projectedPair.First.UnboundProject(master2.GetLine());
                    var corner3 = projectedPair.Second.UnboundProject(slave.GetLine());
                    var corner4 = projectedPair.Second.UnboundProject(slave2.GetLine());

                    // Each temporary line starts at the corner and runs away from the crossing,
                    // opposite the connector direction, for TEMP_LINE_LENGTH. The copy's end at
                    // the corner is therefore the one whose connector faces along ConnZ.
                    var line1 = Line.CreateBound(corner1, corner1 - MasterConnZ1 * TEMP_LINE_LENGTH);
                    var line2 = Line.CreateBound(corner2, corner2 - MasterConnZ2 * TEMP_LINE_LENGTH);
                    var line3 = Line.CreateBound(corner3, corner3 - SlaveConnZ1 * TEMP_LINE_LENGTH);
                    var line4 = Line.CreateBound(corner4, corner4 - SlaveConnZ2 * TEMP_LINE_LENGTH);

                    // The cross is built on copies, so the original curves are not modified at
                    // this stage; they are joined to the cross only later through ReconnectCross.
                    var copy1 = master.CopyMepCurve(line1);
                    var copy2 = master2.CopyMepCurve(line2);
                    var copy3 = slave.CopyMepCurve(line3);
                    var copy4 = slave2.CopyMepCurve(line4);

                    // The copies' ids are kept so the finally block can remove whichever copies
                    // still exist, whether or not the cross was created.
                    var validation = new List<ElementId>
                    {
                        copy1.Id, copy2.Id, copy3.Id, copy4.Id
                    };

                    // The End connector facing ConnZ is the copy's end at the corner, and the
                    // cross is attached to it.
                    var masterConn1 = copy1.GetConnectorByVector(MasterConnZ1, ConnectorType.End);
                    var masterConn2 = copy2.GetConnectorByVector(MasterConnZ2, ConnectorType.End);
                    var slaveConn1 = copy3.GetConnectorByVector(SlaveConnZ1, ConnectorType.End);
                    var slaveConn2 = copy4.GetConnectorByVector(SlaveConnZ2, ConnectorType.End);
                    try
                    {
                        crossFitting = Doc.Create.NewCrossFitting(masterConn1, masterConn2, slaveConn1, slaveConn2);

                        // Only a valid cross commits this attempt. Each copy is checked against
                        // its line direction and ClearTempFittings runs on the cross before the
                        // commit.
                        if (crossFitting != null && crossFitting.IsValidObject)
                        {
                            ValidMepCurve(copy1, line1.Direction);
                            ValidMepCurve(copy2, line2.Direction);
                            ValidMepCurve(copy3, line3.Direction);
                            ValidMepCurve(copy4, line4.Direction);
                            ClearTempFittings(crossFitting);
                            tempTran.Commit();
                            needRetry = false;
                        }
                        else
                        {
                            // This exception is thrown inside the try so the catch below handles a
                            // null or invalid cross the same way as a failure inside
                            // NewCrossFitting.
                            throw new Exception("容许中心线高低差的四通生成操作没有生成有效的管件");
                        }
                    }
                    catch
                    {
                        // Any failure undoes this attempt and leaves needRetry true, so the
                        // shared-point attempt below runs next.
                        tempTran.RollBack();
                        result.Clear();
                        needRetry = true;
                    }
                    finally
                    {
                        // After a commit, the copies are still in the model and are deleted here,
                        // within the outer sub-transaction. After a rollback, their ids no longer
                        // give valid elements and are skipped.
                        foreach (var id in validation)
                        {
                            var e = Doc.GetElement(id);
                            if (e != null && e.IsValidObject)
                            {
                                Doc.Delete(id);
                            }
                        }
                    }
                }
                #endregion

                #region 四通不存在容许高度修正时

                // Second attempt: all four temporary lines start at projectedPair.First, so the
                // cross is placed as if every centerline met at that one point.
                if (needRetry)
                {
                    using (var tempTran = new SubTransaction(Doc))
                    {
                        tempTran.Start();

                        var edge = projectedPair.First;
                        var corner1 = edge;
                        var corner2 = edge;
                        var corner3 = edge;
                        var corner4 = edge;

                        var line1 = Line.CreateBound(corner1, corner1 - MasterConnZ1 * TEMP_LINE_LENGTH);
                        var line2 = Line.CreateBound(corner2, corner2 - MasterConnZ2 * TEMP_LINE_LENGTH);
                        var line3 = Line.CreateBound(corner3, corner3 - SlaveConnZ1 * TEMP_LINE_LENGTH);
                        var line4 = Line.CreateBound(corner4, corner4 - SlaveConnZ2 * TEMP_LINE_LENGTH);

                        var copy1 = master.CopyMepCurve(line1);
                        var copy2 = master2.CopyMepCurve(line2);
                        var copy3 = slave.CopyMepCurve(line3);
                        var copy4 = slave2.CopyMepCurve(line4);

                        var validation = new List<ElementId>
                        {
                            copy1.Id, copy2.Id, copy3.Id, copy4.Id
                        };

                        var masterConn1 = copy1.GetConnectorByVector(MasterConnZ1, ConnectorType.End);
                        var masterConn2 = copy2.GetConnectorByVector(MasterConnZ2, ConnectorType.End);
                        var slaveConn1 = copy3.GetConnectorByVector(SlaveConnZ1, ConnectorType.End);
                        var slaveConn2 = copy4.GetConnectorByVector(SlaveConnZ2, ConnectorType.End);
                        // Unlike the first attempt, there is no catch here. A failure, or the
                        // exception thrown below, leaves Execute, while the finally block still
                        // removes the copies.
                        try
                        {
                            crossFitting = Doc.Create.NewCrossFitting(masterConn1, masterConn2, slaveConn1,
                                slaveConn2);

                            if (crossFitting != null && crossFitting.IsValidObject)
                            {
                                ValidMepCurve(copy1, line1.Direction);
                                ValidMepCurve(copy2, line2.Direction);
                                ValidMepCurve(copy3, line3.Direction);
                                ValidMepCurve(copy4, line4.Direction);
                                ClearTempFittings(crossFitting);
                                tempTran.Commit();
                                needRetry = false;
                            }
                            else
                            {
                                throw new Exception("容许中心线高低差的四通生成操作没有生成有效的管件");
                            }
                        }
                        finally
                        {
                            foreach (var id in validation)
                            {
                                var e = Doc.GetElement(id);
                                if (e != null && e.IsValidObject)
                                {
                                    Doc.Delete(id);
                                }
                            }
                        }
                    }
                }

                #endregion

                //四通自动转为三通或弯头
                var master1Valid = false;
                // Each flag records whether a curve still passes IsMepCurveValid against its
                // starting direction after being joined to the cross; together the four flags
                // choose tee, elbow or keeping the cross.
                var slave1Valid = false;
                var master2Valid = false;
                var slave2Valid = false;

                // Reconnection runs in its own sub-transaction so it can be rolled back when the
                // cross is replaced by a tee or an elbow.
                using (var auxTran = new SubTransaction(Doc))
                {
                    auxTran.Start();

                    TryGetMepCurve(MasterId1, ref master);
                    TryGetMepCurve(MasterId2, ref master2);
                    TryGetMepCurve(SlaveId1, ref slave);
                    TryGetMepCurve(SlaveId2, ref slave2);

                    // This block is skipped when no valid cross exists, and nothing is then added
                    // to result.
                    if (crossFitting != null && crossFitting.IsValidObject)
                    {
                        // ReconnectCross adds a transition fitting when the original curve's end
                        // is not already joined to the cross connector facing it.
                        ReconnectCross(crossFitting, master, MasterConnZ1);
                        master1Valid = IsMepCurveValid(master, masterDir1);
                        ReconnectCross(crossFitting, master2, MasterConnZ2);
                        master2Valid = IsMepCurveValid(master2, masterDir2);
                        ReconnectCross(crossFitting, slave, SlaveConnZ1);
                        slave1Valid = IsMepCurveValid(slave, slaveDir1);
                        ReconnectCross(crossFitting, slave2, SlaveConnZ2);
                        slave2Valid = IsMepCurveValid(slave2, slaveDir2);

                        //四通转为三通
                        if (master1Valid ^ master2Valid && slave1Valid && slave2Valid
                            || master1Valid && master2Valid && slave1Valid ^ slave2Valid)
                        {
                            // Tee case: exactly one curve of one pair fails while both curves of
                            // the other pair pass, e.g. master1 false and master2, slave1, slave2
                            // true. Rolling back auxTran undoes the reconnection but not the cross
                            // committed earlier, so the cross is deleted explicitly.
                            auxTran.RollBack();
                            result.Clear();
                            Doc.Delete(crossFitting.Id);
                            needRetry = true;

                            if (needRetry)
                            {
                                using (var tempTran = new SubTransaction(Doc))
                                {
                                    tempTran.Start();
                                    needRetry = false;

                                    TryGetMepCurve(MasterId1, ref master);
                                    TryGetMepCurve(MasterId2, ref master2);
                                    TryGetMepCurve(SlaveId1, ref slave);
                                    TryGetMepCurve(SlaveId2, ref slave2);

                                    MEPCurve mainSlave = null,
                                        branchSlave = null,
                                        branchMaster = null,
                                        branchToRemove = null;

                                    #region 有效性区分

                                    // When a master failed, the slaves form the through run and
                                    // the passing master is the branch. Otherwise, the two masters
                                    // form the run and the passing slave is the branch. In both
                                    // cases the failing curve is deleted before the tee is built.
                                    if (master1Valid ^ master2Valid && slave1Valid && slave2Valid)
                                    {
                                        mainSlave = slave;
                                        branchSlave = slave2;
                                        branchMaster = master1Valid ? master : master2;
                                        branchToRemove = master1Valid ? master2 : master;
                                    }
                                    else
                                    {
                                        mainSlave = master;
                                        branchSlave = master2;
                                        branchMaster = slave1Valid ? slave : slave2;
                                        branchToRemove = slave1Valid ? slave2 : slave;
                                    }

                                    #endregion

                                    Doc.Delete(branchToRemove.Id);
                                    // TeeThreePerpendicular runs inside this sub-transaction, and
                                    // its returned elements become the whole result.
                                    var tee = new TeeThreePerpendicular(mainSlave, branchSlave, branchMaster);
                                    var resultTeeLess = tee.Execute();
                                    tempTran.Commit();
                                    result.AddRange(resultTeeLess);
                                }
                            }
                        }
                        //四通转为弯头
                        else if (master1Valid ^ master2Valid && slave1Valid ^ slave2Valid)
                        {
                            // Elbow case: exactly one master and exactly one slave pass, e.g.
                            // master2 and slave1. Those two are joined by an elbow and the two
                            // failing curves are deleted.
                            auxTran.RollBack();
                            result.Clear();
                            Doc.Delete(crossFitting.Id);
                            needRetry = true;

                            if (needRetry)
                            {
                                using (var tempTran = new SubTransaction(Doc))
                                {
                                    tempTran.Start();
                                    needRetry = false;

                                    TryGetMepCurve(MasterId1, ref master);
                                    TryGetMepCurve(MasterId2, ref master2);
                                    TryGetMepCurve(SlaveId1, ref slave);
                                    TryGetMepCurve(SlaveId2, ref slave2);

                                    #region 有效性区分

                                    MEPCurve mepCurve1 = null, mepCurve2 = null;
                                    var tempList = new List<MEPCurve>
                                    {
                                        master1Valid ? master : master2,
                                        slave1Valid ? slave : slave2
                                    };
                                    var finalList = new List<MEPCurve>
                                    {
                                        master, master2, slave, slave2
                                    }.Except(tempList).ToList();

                                    // The two passing curves are ordered by StandardOrder on
                                    // outside size, and that order decides which becomes mepCurve1
                                    // and mepCurve2 for GetElbowVectors and ElbowObtuse.
                                    tempList = tempList.StandardOrder(SizeType.Outside).ToList();

                                    mepCurve1 = tempList[0];
                                    mepCurve2 = tempList[1];

                                    #endregion

                                    var obtuseResult = ElbowBase.GetElbowVectors(mepCurve1, mepCurve2);

                                    var elbow = new ElbowObtuse(mepCurve1, mepCurve2, obtuseResult.First,
                                        obtuseResult.Second);
                                    var newBids = elbow.Execute();

                                    // The failing curves are deleted only after the elbow is
                                    // built, so an exception from ElbowObtuse leaves Execute
                                    // before they are removed.
                                    Doc.Delete(finalList.Select(mep => mep.Id).ToList());
                                    tempTran.Commit();
                                    result.AddRange(newBids);
                                }
                            }
                        }
                        else
                        {
                            // Every other pattern keeps the cross. That covers all four curves
                            // passing, and also both curves of one pair failing, e.g. master1 and
                            // master2 false with both slaves true. CopyInsulationLining is called
                            // on the cross with slave and all four curves, and its output
                            // instances are the only elements returned on this path.
                            IEnumerable<FamilyInstance> insulations;
                            crossFitting.CopyInsulationLining(slave, new[] { master, master2, slave, slave2 },
                                out insulations);
                            auxTran.Commit();
                            result.AddRange(insulations);
                            needRetry = false;
                        }
                    }
                }
                // Committing the outer sub-transaction keeps whichever outcome was committed
                // inside it.
                trans.Commit();
            }

            // Holds the tee or elbow output, or the insulation instances when the cross is kept;
            // the cross fitting itself is not added to this list.
            return result;
        }
    }
}
