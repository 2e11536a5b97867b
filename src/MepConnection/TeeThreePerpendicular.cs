/*
 * Connects two mains and a branch that meet at a right angle with one tee fitting, and falls back
 * to a two-curve elbow when the tee cannot keep the curves valid. Execute first builds short
 * temporary copies of the three curves that end at the junction and asks Revit for a tee between
 * their connectors. If that tee is rejected, it retries with the temporary lines projected onto
 * one plane, using a rotation step for cable trays. The resulting tee is then reconnected to the
 * real curves, and each curve is tested against its original direction; those results decide
 * between keeping the tee and replacing it with an elbow. The flag noNeedTilt carries control
 * between these stages.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Common;
using RevitCommon;

namespace MepConnection
{
    /// <summary>
    ///     正三通连接类
    /// </summary>
    public sealed class TeeThreePerpendicular : TeeThreeBase
    {
        /// <summary>
        /// Rejects any layout where either main's centerline is not perpendicular to the branch, so
        /// Execute can assume a right-angle tee.
        /// </summary>
        public TeeThreePerpendicular(MEPCurve master1, MEPCurve master2, MEPCurve slave) : base(master1, master2, slave)
        {
            if (!master1.IsCenterPerpendicularTo(slave) || !master2.IsCenterPerpendicularTo(slave))
            {
                throw new System.InvalidOperationException("执行三管正三通连接时干管与支管不垂直");
            }
        }

        public override IEnumerable<Element> Execute()
        {
            List<Element> result = new List<Element>();
            MEPCurve curve1 = null;
            MEPCurve curve2 = null;
            MEPCurve curve3 = null;
            using (var sub = new SubTransaction(this.Doc))
            {
                sub.Start();
                this.TryGetMepCurve(this.MasterId1, out curve1);
                this.TryGetMepCurve(this.MasterId2, out curve2);
                this.TryGetMepCurve(this.SlaveId, out curve3);
                var line1 = curve1.GetLine();
                var line2 = curve2.GetLine();
                var line3 = curve3.GetLine();
                // The original directions are kept for the validity tests that run after the tee
                // is reconnected.
                var dur1 = line1.Direction;
                var dur2 = line2.Direction;
                var dur3 = line3.Direction;

                // ms pairs points on the first main line and the branch line, and ss does the same
                // for the second main and the branch. ms.Second serves as the branch-side point,
                // so the branch temporary line starts from the point paired with the first main.
                var ms = line1.GetOverlappedPoints(line3, ConnectionBase.ANGLE_TOLERANCE);
                var ss = line2.GetOverlappedPoints(line3, ConnectionBase.ANGLE_TOLERANCE);
                // Each temporary line starts at its junction point and runs TEMP_LINE_LENGTH
                // against the stored connector direction, so the tee is built on short copies
                // rather than on the real curves.
                var ls1 = Line.CreateBound(ms.First, ms.First - this.MasterConnZ1 * TEMP_LINE_LENGTH);
                var ls2 = Line.CreateBound(ss.First, ss.First - this.MasterConnZ2 * TEMP_LINE_LENGTH);
                var ls3 = Line.CreateBound(ms.Second, ms.Second - this.SlaveConnZ * TEMP_LINE_LENGTH);

                MEPCurve tillCurve1 = null;
                MEPCurve tillCurve2 = null;
                MEPCurve tillCurve3 = null;
                FamilyInstance b = null;
                bool noNeedTilt = false;
                //尝试正三通
                using (var subSub = new SubTransaction(this.Doc))
                {
                    subSub.Start();

                    try
                    {
                        // The copies are placed on the temporary lines; the real curves are only
                        // reconnected to the tee later, in the validity stage.
                        tillCurve1 = curve1.CopyMepCurve(ls1);
                        tillCurve2 = curve2.CopyMepCurve(ls2);
                        tillCurve3 = curve3.CopyMepCurve(ls3);
                        var c1 = tillCurve1.GetEndConnector(this.MasterConnZ1);
                        var c2 = tillCurve2.GetEndConnector(this.MasterConnZ2);
                        var c3 = tillCurve3.GetEndConnector(this.SlaveConnZ);
                        b = this.Doc.Create.NewTeeFitting(c1, c2, c3);
                        this.Doc.Regenerate();
                        // The first tee is kept only when it exists, has no transition, and each
                        // copy is still within AngleTolerance of its temporary line. Any other
                        // outcome rolls back and sets noNeedTilt, which sends control to the
                        // projected retry.
                        if (b != null && b.IsValidObject && !b.HasTransition()
                                      && tillCurve1.GetDirectionVector().AngleTo(ls1.Direction).LessThan(Constants.AngleTolerance)
                                      && tillCurve2.GetDirectionVector().AngleTo(ls2.Direction).LessThan(Constants.AngleTolerance)
                                      && tillCurve3.GetDirectionVector().AngleTo(ls3.Direction).LessThan(Constants.AngleTolerance))
                        {
                            subSub.Commit();
                        }
                        else
                        {
                            subSub.RollBack();
                            noNeedTilt = true;
                        }
                    }
                    catch (Autodesk.Revit.Exceptions.InvalidOperationException ex) when (ex.Message.ToLower()
                                                                                             .Contains("failed to insert"))
                    {
                        //暂时无法修复，干管与支管过近
                        throw new FailedInsertMepFittingException(ex);
                    }
                    catch (Autodesk.Revit.Exceptions.InvalidOperationException ex) when (ex.Message.ToLower().Contains("no routing prefer"))
                    {
                        //暂时无法修复，干管与支管过近
                        throw new FailedInsertMepFittingException(ex);
                    }
                    catch (System.Exception)
                    {
                        // Exceptions other than the two insertion messages, which become
                        // FailedInsertMepFittingException, only trigger the projected retry.
                        noNeedTilt = true;
                        subSub.RollBack();
                    }
                    finally
                    {
                        // After a commit, the copies are deleted here inside the enclosing
                        // subtransaction, which leaves tee b in place. Copies removed by a
                        // rollback are no longer valid objects and are skipped.
                        if (tillCurve1 != null && tillCurve1.IsValidObject)
                        {
                            this.Doc.Delete(tillCurve1.Id);
                        }

                        if (tillCurve2 != null && tillCurve2.IsValidObject)
                        {
                            this.Doc.Delete(tillCurve2.Id);
                        }

                        if (tillCurve3 != null && tillCurve3.IsValidObject)
                        {
                            this.Doc.Delete(tillCurve3.Id);
                        }
                    }
                }

                //需要倾斜正三通
                if (noNeedTilt)
                {
                    // Retry: the curves are reloaded by id. The three temporary lines are then
                    // projected onto the plane through the first main's midpoint whose normal is
                    // MasterConnZ1 × SlaveConnZ, so all three lie in one plane before a tee is
                    // requested again.
                    using (var subSub = new SubTransaction(this.Doc))
                    {
                        subSub.Start();
                        this.TryGetMepCurve(this.MasterId1, out curve1);
                        this.TryGetMepCurve(this.MasterId2, out curve2);
                        this.TryGetMepCurve(this.SlaveId, out curve3);
                        var plane = PlaneRevit.CreateByNormalAndOrigin(this.MasterConnZ1.CrossProduct(this.SlaveConnZ),
                            curve1.Midpoint());
                        ls1 = ls1.Project(plane);
                        ls2 = ls2.Project(plane);
                        ls3 = ls3.Project(plane);

                        try
                        {
                            tillCurve1 = curve1.CopyMepCurve(ls1);
                            tillCurve2 = curve2.CopyMepCurve(ls2);
                            tillCurve3 = curve3.CopyMepCurve(ls3);
                            // This attempt takes connectors by vector, whereas the first attempt
                            // used end connectors.
                            var c1 = tillCurve1.GetConnectorByVector(this.MasterConnZ1);
                            var c2 = tillCurve2.GetConnectorByVector(this.MasterConnZ2);
                            var c3 = tillCurve3.GetConnectorByVector(this.SlaveConnZ);
                            var r1 = tillCurve1.GetSelfDirection(RevitOrient.Top);
                            var r3 = tillCurve3.GetSelfDirection(RevitOrient.Top);
                            //桥架倾斜修正
                            if (this.MEP_CURVE_TYPE == typeof(CableTray)
                                && r1.IsPerpendicularTo(r3)
                                && r1.IsPerpendicularTo(dur3))
                            {
                                // Cable tray case, where the first main's top direction is
                                // perpendicular to both the branch's top direction and the branch
                                // direction. Both main copies are turned about the branch line by
                                // the angle between the two top directions, measured on the plane
                                // normal to ls3. The tee is then created and turned back by
                                // -angle.
                                double angle = r1.AngleOnPlaneTo2(r3, ls3.Direction);
                                ElementTransformUtils.RotateElement(this.Doc, tillCurve1.Id, ls3, angle);
                                ElementTransformUtils.RotateElement(this.Doc, tillCurve2.Id, ls3, angle);
                                b = this.Doc.Create.NewTeeFitting(c1, c2, c3);
                                if (b != null && b.IsValidObject)
                                {
                                    ConnectionBase.ClearTempFittings(b);
                                    ElementTransformUtils.RotateElement(this.Doc, b.Id, ls3, -angle);
                                }
                                this.Doc.Regenerate();
                            }
                            else
                            {
                                b = this.Doc.Create.NewTeeFitting(c1, c2, c3);
                                if (b != null && b.IsValidObject)
                                {
                                    ConnectionBase.ClearTempFittings(b);
                                }
                                this.Doc.Regenerate();
                            }

                            //删除临时管
                            if (tillCurve1 != null && tillCurve1.IsValidObject)
                            {
                                // In this retry the temporary copies are removed before commit,
                                // and the tee remains.
                                this.Doc.Delete(tillCurve1.Id);
                            }

                            if (tillCurve2 != null && tillCurve2.IsValidObject)
                            {
                                this.Doc.Delete(tillCurve2.Id);
                            }

                            if (tillCurve3 != null && tillCurve3.IsValidObject)
                            {
                                this.Doc.Delete(tillCurve3.Id);
                            }

                            subSub.Commit();
                        }
                        catch (Autodesk.Revit.Exceptions.InvalidOperationException ex) when (ex.Message.ToLower()
                                                                                                .Contains(
                                                                                                    "failed to insert"))
                        {
                            //暂时无法修复，干管与支管过近
                            throw new FailedInsertMepFittingException(ex);
                        }
                        catch (Autodesk.Revit.Exceptions.InvalidOperationException ex) when (ex.Message.ToLower()
                                                                                                .Contains("no routing prefer"))
                        {
                            //暂时无法修复，干管与支管过近
                            throw new FailedInsertMepFittingException(ex);
                        }
                        catch (System.Exception)
                        {
                            // Any other failure in the retry propagates unchanged.
                            throw;
                        }
                    }
                }

                //连接有效性判断
                var isFaild1 = false;
                var isFaild2 = false;
                var isFaild3 = false;
                // Validity stage: the tee is reconnected to the real curves in the order slave,
                // first main, second main. Each IsMepCurveValid result is recorded against the
                // direction saved at the start.
                using (var subSub = new SubTransaction(this.Doc))
                {
                    subSub.Start();

                    if (b != null && b.IsValidObject)
                    {
                        ConnectionBase.ClearTempFittings(b);
                        //检测管件连接有效性
                        TeeBase.ReconnectTee(b, curve3, this.SlaveConnZ);
                        isFaild3 = ConnectionBase.IsMepCurveValid(curve3, dur3);

                        TeeBase.ReconnectTee(b, curve1, this.MasterConnZ1);
                        isFaild1 = ConnectionBase.IsMepCurveValid(curve1, dur1);

                        TeeBase.ReconnectTee(b, curve2, this.MasterConnZ2);
                        isFaild2 = ConnectionBase.IsMepCurveValid(curve2, dur2);

                        if (tillCurve1 != null && tillCurve1.IsValidObject)
                        {
                            tillCurve1.RemoveTransition();
                            this.Doc.Delete(tillCurve1.Id);
                        }

                        if (tillCurve2 != null && tillCurve2.IsValidObject)
                        {
                            tillCurve2.RemoveTransition();
                            this.Doc.Delete(tillCurve2.Id);
                        }

                        if (tillCurve3 != null && tillCurve3.IsValidObject)
                        {
                            tillCurve3.RemoveTransition();
                            this.Doc.Delete(tillCurve3.Id);
                        }

                        // When the branch result is false, the tee is kept outright; when it is
                        // true, the tee is kept only if both mains give the same result. For
                        // example, results true, true and false for the branch, first main and
                        // second main roll back, delete the tee and set noNeedTilt for the elbow
                        // fallback.
                        if (isFaild3)
                        {
                            if (isFaild1 == isFaild2)
                            {
                                subSub.Commit();
                                noNeedTilt = false;
                                // Insulation and lining are copied from the branch to all three
                                // curves, and result receives the elements this call outputs.
                                b.CopyInsulationLining(curve3, new[]
                                    {
                                        curve1, curve2, curve3
                                    },
                                    out var fs1);
                                result.AddRange(fs1);
                            }
                            else
                            {
                                subSub.RollBack();
                                result.Clear();
                                // The tee was created in an earlier, committed subtransaction, so
                                // rolling back this stage does not remove it; it has to be deleted
                                // explicitly.
                                this.Doc.Delete(b.Id);
                                noNeedTilt = true;
                            }
                        }
                        else
                        {
                            subSub.Commit();
                            noNeedTilt = false;
                            b.CopyInsulationLining(curve3, new[]
                                {
                                    curve1, curve2, curve3
                                },
                                out var fs2);
                            result.AddRange(fs2);
                        }
                    }
                    else
                    {
                        // No usable tee came from either attempt, so nothing is kept and the
                        // failure is thrown, with a separate exception type when the branch is a
                        // cable tray.
                        subSub.RollBack();
                        noNeedTilt = false;

                        if (curve3 is CableTray)
                        {
                            throw new FailedInsertCableTrayFittingException(
                                "failed to insert tee fitting, if you are connecting CableTray, please check the posture of cable trays");
                        }

                        throw new FailedInsertMepFittingException("");
                    }
                }

                ////补折管
                if (noNeedTilt)
                {
                    //默认MasterId1干管，MasterId2可更改，SlaveId一定是支管
                    using (var subSub = new SubTransaction(this.Doc))
                    {
                        subSub.Start();
                        // Reached only when the branch result is true and the two main results
                        // differ, so exactly one of them is true. The main whose result was true
                        // is kept and the other is deleted; for example, true for the first main
                        // keeps MasterId1 and deletes MasterId2.
                        var dele = isFaild1 ? this.GetMepCurve(this.MasterId1) : this.GetMepCurve(this.MasterId2);
                        this.Doc.Delete(dele.Id == this.MasterId1 ? this.MasterId2 : this.MasterId1);
                        var slave = this.GetMepCurve(this.SlaveId);
                        var pair = new List<MEPCurve>() {dele, slave};
                        // The kept main and the branch are put in StandardOrder by outside size
                        // before the elbow vectors are computed, so the two curves may swap roles.
                        pair = pair.StandardOrder(SizeType.Outside).ToList();
                        curve1 = pair[0];
                        curve3 = pair[1];
                        var pt = ElbowBase.GetElbowVectors(curve1, curve3);
                        var elbowTwo = new ElbowTwo(curve1, curve3, pt.First, pt.Second);
                        result.AddRange(elbowTwo.Execute());
                        subSub.Commit();
                    }
                }

                sub.Commit();
            }

            return result;
        }
    }
}
