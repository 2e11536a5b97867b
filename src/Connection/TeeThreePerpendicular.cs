/*
 * Joins two main ducts and a branch that is perpendicular to both with one tee fitting, all inside
 * a single outer sub-transaction. It first builds short temporary copies of the three ducts
 * meeting at the junction and inserts a tee there, keeping it only if nothing turned or needed a
 * transition. Failing that, it retries with the copies projected onto the plane of the first main
 * and the branch, with an extra rotation step for cable trays. The tee is then reconnected to the
 * real ducts. If exactly one main comes out distorted, that main is deleted and the other main and
 * the branch are joined by an elbow instead.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Common;
using RevitCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using Wintellect.PowerCollections;

namespace Connection {
    /// <summary>
    ///     这个三通类型处理三个管道的连接，其中两个管道是在同一个竖直平面内，
    ///     而第三个管道与前者垂直
    /// </summary>
    public sealed class TeeThreePerpendicular : TeeThreeBase {
        /// <summary>
        ///     构造一个对象
        /// </summary>
        /// <param name="master1">第一个风管，作为干管</param>
        /// <param name="master2">第二个风管，作为干管</param>
        /// <param name="slave">支管</param>
        public TeeThreePerpendicular(MEPCurve master1, MEPCurve master2, MEPCurve slave) : base(master1, master2, slave) {
            // Both mains must be perpendicular to the branch by their center lines, or
            // construction fails before any document edit.
            if (!master1.IsCenterPerpendicularTo(slave) || !master2.IsCenterPerpendicularTo(slave)) {
                throw new InvalidOperationException("执行三管正三通连接时干管与支管不垂直");
            }
        }

        /// <summary>
        ///     执行某一次三管连接
        /// </summary>
        public override IEnumerable<Element> Execute() {
            var resultList = new List<Element>();
            var innerTransaction = new SubTransaction(Doc);
            try {
                innerTransaction.Start();
                var master1 = default(MEPCurve);
                var master2 = default(MEPCurve);
                var slave = default(MEPCurve);
                TryGetMepCurve(MasterId1, ref master1);
                TryGetMepCurve(MasterId2, ref master2);
                TryGetMepCurve(SlaveId, ref slave);
                var line1 = master1.GetLine();
                var line2 = master2.GetLine();
                var line3 = slave.GetLine();
                var orient1 = line1.Direction;
                var orient2 = line2.Direction;
                var orient3 = line3.Direction;
                // Each pair holds the points GetOverlapedPoints finds between a main's line and
                // the branch line. The First points anchor the main stubs, and intersect1.Second
                // anchors the branch stub.
                var intersect1 = line1.GetOverlapedPoints(line3);
                var intersect2 = line2.GetOverlapedPoints(line3);
                // Each stub starts at its anchor and runs TEMP_LINE_LENGTH along the reverse of
                // its connector direction. Its end facing that connector direction therefore lies
                // on the anchor, where the tee is built.
                var line11 = Line.CreateBound(intersect1.First, intersect1.First - MasterConnZ1 * TEMP_LINE_LENGTH);
                var line22 = Line.CreateBound(intersect2.First, intersect2.First - MasterConnZ2 * TEMP_LINE_LENGTH);
                var line33 = Line.CreateBound(intersect1.Second, intersect1.Second - SlaveConnZ * TEMP_LINE_LENGTH);
                var tempTee1 = default(MEPCurve);
                var tempTee2 = default(MEPCurve);
                var tempTee3 = default(MEPCurve);
                var slaveConnector1 = default(Connector);
                var slaveConnector2 = default(Connector);
                var slaveConnector3 = default(Connector);
                var failed2 = false;
                FamilyInstance tempTee = null;
                using (var subTransaction = new SubTransaction(Doc)) {
                    subTransaction.Start();
                    try {
                        // The tee is built on copies of the real curves placed on the stub lines,
                        // so the real ducts are not touched until the result is judged.
                        tempTee1 = master1.CopyMepCurve(line11);
                        tempTee2 = master2.CopyMepCurve(line22);
                        tempTee3 = slave.CopyMepCurve(line33);
                        slaveConnector1 = tempTee1.GetEndConnector(MasterConnZ1);
                        slaveConnector2 = tempTee2.GetEndConnector(MasterConnZ2);
                        slaveConnector3 = tempTee3.GetEndConnector(SlaveConnZ);
                        tempTee = Doc.Create.NewTeeFitting(slaveConnector1, slaveConnector2, slaveConnector3);
                        Doc.Regenerate();
                        // The first tee is kept only if it exists, has no transition, and each
                        // stub still points within 0.1 degree of its stub line. A stub turned by
                        // the fitting, say by 1 degree, fails the check and triggers the projected
                        // retry.
                        if (tempTee != null &&
                            tempTee.IsValidObject &&
                            !tempTee.HasTransition() &&
                            tempTee1.GetDirectionVector().AngleTo(line11.Direction).LessThan(AngleUtils.DegreeToRadian(0.1)) &&
                            tempTee2.GetDirectionVector().AngleTo(line22.Direction).LessThan(AngleUtils.DegreeToRadian(0.1)) &&
                            tempTee3.GetDirectionVector().AngleTo(line33.Direction).LessThan(AngleUtils.DegreeToRadian(0.1))) {
                            subTransaction.Commit();
                        } else {
                            subTransaction.RollBack();
                            failed2 = true;
                        }
                    } catch (Autodesk.Revit.Exceptions.InvalidOperationException e) when (e.Message.ToLower().Contains("failed to insert")) {
                        throw new FailedInsertMepFittingException(e);
                    } catch (Autodesk.Revit.Exceptions.InvalidOperationException e) when (e.Message.ToLower().Contains("no routing prefer")) {
                        throw new FailedInsertMepFittingException(e);
                    } catch (Exception) {
                        failed2 = true;
                        subTransaction.RollBack();
                    } finally {
                        // This runs whether the tee was kept or rolled back. After a commit the
                        // stubs still exist and are deleted here, leaving only the tee; the
                        // IsValidObject checks skip any copy that no longer exists.
                        if (tempTee1 != null && tempTee1.IsValidObject) {
                            Doc.Delete(tempTee1.Id);
                        }
                        if (tempTee2 != null && tempTee2.IsValidObject) {
                            Doc.Delete(tempTee2.Id);
                        }
                        if (tempTee3 != null && tempTee3.IsValidObject) {
                            Doc.Delete(tempTee3.Id);
                        }
                    }
                }
                if (failed2) {
                    using (var subTransaction = new SubTransaction(Doc)) {
                        subTransaction.Start();
                        TryGetMepCurve(MasterId1, ref master1);
                        TryGetMepCurve(MasterId2, ref master2);
                        TryGetMepCurve(SlaveId, ref slave);
                        // The plane's normal is the cross product of the first main's and the
                        // branch's connector directions, and the plane passes through the first
                        // main's midpoint. Projecting the stubs onto it puts all three in one
                        // plane, removing any offset out of that plane.
                        var plane = PlaneRevit.CreateByNormalAndOrigin(MasterConnZ1.CrossProduct(SlaveConnZ), master1.MiddlePoint());
                        line11 = line11.Project(plane);
                        line22 = line22.Project(plane);
                        line33 = line33.Project(plane);
                        try {
                            tempTee1 = master1.CopyMepCurve(line11);
                            tempTee2 = master2.CopyMepCurve(line22);
                            tempTee3 = slave.CopyMepCurve(line33);
                            slaveConnector1 = tempTee1.GetConnectorByVector(MasterConnZ1, ConnectorType.End);
                            slaveConnector2 = tempTee2.GetConnectorByVector(MasterConnZ2, ConnectorType.End);
                            slaveConnector3 = tempTee3.GetConnectorByVector(SlaveConnZ, ConnectorType.End);
                            var u1 = tempTee1.GetSelfDirection(RevitOrient.Top);
                            var u2 = tempTee3.GetSelfDirection(RevitOrient.Top);
                            // This applies to cable trays when the first main stub's top direction
                            // is perpendicular to both the branch stub's top and the branch
                            // direction. Both main stubs are turned about the branch stub line
                            // until their tops match the branch, the tee is made, and the tee is
                            // turned back by the same angle.
                            if (MEP_CURVE_TYPE == typeof(CableTray) && u1.IsPerpendicularTo(u2) && u1.IsPerpendicularTo(orient3)) {
                                var angle = u1.AngleTo(u2, line33.Direction);
                                ElementTransformUtils.RotateElement(Doc, tempTee1.Id, line33, angle);
                                ElementTransformUtils.RotateElement(Doc, tempTee2.Id, line33, angle);
                                tempTee = Doc.Create.NewTeeFitting(slaveConnector1, slaveConnector2, slaveConnector3);
                                if (tempTee != null && tempTee.IsValidObject) {
                                    ClearTempFittings(tempTee);
                                    ElementTransformUtils.RotateElement(Doc, tempTee.Id, line33, -angle);
                                }
                                Doc.Regenerate();
                            } else {
                                tempTee = Doc.Create.NewTeeFitting(slaveConnector1, slaveConnector2, slaveConnector3);
                                if (tempTee != null && tempTee.IsValidObject) {
                                    ClearTempFittings(tempTee);
                                }
                                Doc.Regenerate();
                            }
                            // Unlike the first attempt, these stubs are deleted inside the try
                            // before Commit, and any exception here propagates instead of marking
                            // a failure.
                            if (tempTee1 != null && tempTee1.IsValidObject) {
                                Doc.Delete(tempTee1.Id);
                            }
                            if (tempTee2 != null && tempTee2.IsValidObject) {
                                Doc.Delete(tempTee2.Id);
                            }
                            if (tempTee3 != null && tempTee3.IsValidObject) {
                                Doc.Delete(tempTee3.Id);
                            }
                            subTransaction.Commit();
                        } catch (Autodesk.Revit.Exceptions.InvalidOperationException e) when (e.Message.ToLower().Contains("failed to insert")) {
                            throw new FailedInsertMepFittingException(e);
                        } catch (Autodesk.Revit.Exceptions.InvalidOperationException e) when (e.Message.ToLower().Contains("no routing prefer")) {
                            throw new FailedInsertMepFittingException(e);
                        } catch (Exception) {
                            throw;
                        }
                    }
                }
                // 判断是否可以合并
                var slaveConnected1 = false;
                var slaveConnected2 = false;
                var slaveConnected3 = false;
                // The tee is attached to the real ducts one at a time, and after each reconnection
                // IsMepCurveValid compares that duct with its starting direction. The flags are
                // offset: slaveConnected1 tracks the branch, slaveConnected2 the first main, and
                // slaveConnected3 the second main.
                using (var transaction = new SubTransaction(Doc)) {
                    transaction.Start();
                    if (tempTee != null && tempTee.IsValidObject) {
                        TeeBase.ReconnectTee(tempTee, slave, SlaveConnZ);
                        slaveConnected1 = IsMepCurveValid(slave, orient3);
                        TeeBase.ReconnectTee(tempTee, master1, MasterConnZ1);
                        slaveConnected2 = IsMepCurveValid(master1, orient1);
                        TeeBase.ReconnectTee(tempTee, master2, MasterConnZ2);
                        slaveConnected3 = IsMepCurveValid(master2, orient2);
                        // Stubs that are still valid have their transitions removed before they
                        // are deleted.
                        if (tempTee1 != null && tempTee1.IsValidObject) {
                            tempTee1.RemoveTransition();
                            Doc.Delete(tempTee1.Id);
                        }
                        if (tempTee2 != null && tempTee2.IsValidObject) {
                            tempTee2.RemoveTransition();
                            Doc.Delete(tempTee2.Id);
                        }
                        if (tempTee3 != null && tempTee3.IsValidObject) {
                            tempTee3.RemoveTransition();
                            Doc.Delete(tempTee3.Id);
                        }
                        // When the branch passes, the tee is kept only if both mains agree. For
                        // example, true/true or false/false commits, while true/false rolls back,
                        // deletes the tee and sets failed2 for the elbow fallback. When the branch
                        // itself fails, the tee is kept whatever the mains show.
                        if (slaveConnected1) {
                            if (slaveConnected2 == slaveConnected3) {
                                transaction.Commit();
                                failed2 = false;
                                IEnumerable<FamilyInstance> tees;
                                // Insulation and lining are copied from the branch onto the new
                                // fitting, and the fittings returned through tees become the
                                // method's result.
                                tempTee.CopyInsulationLining(slave, new Element[] { master1, master2, slave }, out tees);
                                resultList.AddRange(tees);
                            } else {
                                transaction.RollBack();
                                resultList.Clear();
                                Doc.Delete(tempTee.Id);
                                failed2 = true;
                            }
                        } else {
                            transaction.Commit();
                            failed2 = false;
                            IEnumerable<FamilyInstance> tees;
                            tempTee.CopyInsulationLining(slave, new Element[] { master1, master2, slave }, out tees);
                            resultList.AddRange(tees);
                        }
                    } else {
                        // No usable tee came out of either attempt, so the edits are discarded and
                        // the method throws, with a separate exception type for cable trays.
                        transaction.RollBack();
                        failed2 = false;
                        if (slave is CableTray) {
                            throw new FailedInsertCableTrayFittingException("failed to insert tee fitting, if you are connecting CableTray, please check the posture of cable trays");
                        } else {
                            throw new FailedInsertMepFittingException("");
                        }
                    }
                }
                // Only the mismatched-mains branch above can leave failed2 true here, since every
                // other path clears it or throws.
                if (failed2) {
                    using (var subTransaction = new SubTransaction(Doc)) {
                        subTransaction.Start();
                        // raised is the main that passed its check: master1 when slaveConnected2
                        // is true, otherwise master2, which must have passed since the two flags
                        // differ. The main that failed is deleted.
                        var raised = slaveConnected2 ? GetMepCurve(MasterId1) : GetMepCurve(MasterId2);
                        Doc.Delete(raised.Id == MasterId1 ? MasterId2 : MasterId1);
                        var dependented = GetMepCurve(SlaveId);
                        var list = new List<MEPCurve> { raised, dependented };
                        // The two remaining curves are ordered by MepRoughnessComparer.Outside,
                        // then by survey direction descending, then by element id descending. The
                        // last becomes the elbow's main and the first its branch.
                        list = list.OrderBy(a => a, MepRoughnessComparer.Outside).ThenByDescending(a => a, MepCurveSurveyDirectionComparer.Default).ThenBy(a => (Element)a, ElementIdComparer.Descend).ToList();
                        master1 = list.Last();
                        slave = list.First();
                        // GetElbowVectors supplies the pair of vectors that ElbowTwo uses to build
                        // the elbow joining the kept main to the branch.
                        var elbowNormals = ElbowBase.GetElbowVectors(master1, slave);
                        var elbowTwo = new ElbowTwo(master1, slave, elbowNormals.First, elbowNormals.Second);
                        resultList.AddRange(elbowTwo.Execute());
                        subTransaction.Commit();
                    }
                }
                innerTransaction.Commit();
                return resultList;
            } finally {
                // Disposal runs on every exit, so an exception leaves the outer sub-transaction
                // uncommitted.
                innerTransaction?.Dispose();
            }
        }
    }
}
