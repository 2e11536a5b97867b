/*
 * Connects two MEP curves whose connector directions are at least a right angle apart with one
 * elbow fitting. When the direct elbow cannot be placed cleanly, it falls back to an elbow plus a
 * transition. Execute records each curve's Top and Front orientation first, then tries the direct
 * elbow in one sub-transaction, setting smallTry when that attempt is rolled back. The fallback
 * builds the elbow against a temporary copy projected into the plane of both directions, then
 * reaches the slave through a transition. On success, each curve's self rotation is restored from
 * the recorded Top vector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using RevitCommon.Attr;

namespace Connection
{
    /// <summary>
    /// 钝角弯头连接
    /// </summary>
    /// <seealso cref="ConnectionBase" />
    public sealed class ElbowObtuse : ElbowBase
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="master">The master.</param>
        /// <param name="slave">The slave.</param>
        /// <param name="masConnZ">The mas conn z.</param>
        /// <param name="slaConnZ">The sla conn z.</param>
        /// <exception cref="System.InvalidOperationException">要连接的两个连接件夹角小于90度</exception>
        [CutProjSec]
        public ElbowObtuse(MEPCurve master, MEPCurve slave, XYZ masConnZ, XYZ slaConnZ)
            : base(master, slave, masConnZ, slaConnZ)
        {
            // This mirrors the acute check: a converted angle below π/2 (1e-9 tolerance) throws,
            // while exactly π/2 is accepted.
            var angle = AngleUtils.ToObtuse(this.MasterConnZ.AngleTo(this.SlaveConnZ));
            if (angle.LessThan(Math.PI / 2, 1E-09))
            {
                throw new InvalidOperationException("要连接的两个连接件夹角小于90度，不能生成钝角弯头。");
            }
        }

        /// <summary>
        /// 执行连接操作
        /// </summary>
        /// <returns>如果执行成功，则返回值有意义</returns>
        /// <exception cref="FailedInsertMepFittingException">Failed to insert the MEP fitting.</exception>
        /// <exception cref="System.Exception">最终尝试钝角/直角弯头失败</exception>
        [CutProjSec]
        public override IEnumerable<Element> Execute()
        {
            var result = new List<Element>();

            MEPCurve master = null;
            MEPCurve slave = null;
            MEPCurve malterfied = null;

            this.TryGetMepCurve(this.MasterId, ref master);
            this.TryGetMepCurve(this.SlaveId, ref slave);

            var connMaster = master.GetEndConnector(this.MasterConnZ);
            var connSlave = slave.GetEndConnector(this.SlaveConnZ);

            FamilyInstance fitting;

            // Orientations are captured before any fitting is inserted. The Front vectors feed
            // ValidMepCurve after each attempt, and the Top vectors restore rotation at the end.
            var mOrient = master.GetSelfDirection(RevitOrient.Top);
            var sOrient = slave.GetSelfDirection(RevitOrient.Top);
            var mFront = master.GetSelfDirection(RevitOrient.Front);
            var sFront = slave.GetSelfDirection(RevitOrient.Front);

            var smallTry = false;

            using (var sub = new SubTransaction(this.Doc))
            {
                sub.Start();
                try
                {
                    // The first attempt is a direct elbow between the two end connectors.
                    // Regenerate updates the model so that ValidMepCurve checks the curves as the
                    // fitting left them.
                    fitting = this.Doc.Create.NewElbowFitting(connMaster, connSlave);
                    this.Doc.Regenerate();

                    ValidMepCurve(master, mFront);
                    ValidMepCurve(slave, sFront);

                    // An elbow that needs a transition is rolled back, so the fallback builds the
                    // elbow and the transition explicitly.
                    if (fitting != null && fitting.IsValidObject && fitting.HasTransition())
                    {
                        sub.RollBack();
                        smallTry = true;
                    }
                    else
                    {
                        fitting.CopyInsulationLining(slave, new Element[] { master, slave }, out var ins);
                        result.AddRange(ins);

                        sub.Commit();
                        smallTry = false;
                    }
                }
                catch (Autodesk.Revit.Exceptions.InvalidOperationException ex) when (ex.Message.ToLower().Contains("failed to insert"))
                {
                    // Insertion failures and missing routing preferences are not retried. They
                    // surface as FailedInsertMepFittingException, and the sub-transaction is left
                    // uncommitted.
                    throw new FailedInsertMepFittingException(ex);
                }
                catch (Autodesk.Revit.Exceptions.InvalidOperationException ex) when (ex.Message.ToLower().Contains("no routing prefer"))
                {
                    throw new FailedInsertMepFittingException(ex);
                }
                catch (ValidMepCurveException)
                {
                    // A curve that fails validation, or a connector pair Revit refuses, rolls back
                    // and switches to the fallback. The message test for the refused pair is
                    // case-sensitive, unlike the two lowercase checks above.
                    sub.RollBack();
                    smallTry = true;
                }
                catch (Autodesk.Revit.Exceptions.InvalidOperationException ex) when (ex.Message.Contains("Fitting cannot be created between the input connectors"))
                {
                    sub.RollBack();
                    smallTry = true;
                }
            }

            if (smallTry)
            {
                using (var sub = new SubTransaction(this.Doc))
                {
                    sub.Start();
                    try
                    {
                        this.TryGetMepCurve(this.MasterId, ref master);
                        this.TryGetMepCurve(this.SlaveId, ref slave);

                        connMaster = master.GetEndConnector(this.MasterConnZ);
                        connSlave = slave.GetEndConnector(this.SlaveConnZ);

                        // The plane normal is the cross product of both connector directions,
                        // anchored at the master's midpoint. Projecting the slave's line into this
                        // plane yields a temporary master copy that lies in the elbow's plane.
                        var nPlane = PlaneRevit.CreateByNormalAndOrigin(
                            this.MasterConnZ.CrossProduct(this.SlaveConnZ),
                            master.MiddlePoint());

                        malterfied = master.CopyMepCurve(slave.GetLine().Project(nPlane));
                        var conMasterTemp = malterfied.GetConnectorByVector(this.SlaveConnZ);

                        // 生成弯头，类似Z字
                        fitting = this.Doc.Create.NewElbowFitting(connMaster, conMasterTemp);
                        // The temporary copy only supplies a connector for the elbow. Deleting it
                        // frees that elbow end for the transition to the real slave.
                        this.Doc.Delete(malterfied.Id);

                        // 在弯头与副管道之间生成Reducer，这样主副管道就连在一起了
                        var reducelink = fitting.GetConnectorByVector(-this.SlaveConnZ);
                        // The transition joins the slave's connector to the elbow end facing
                        // opposite SlaveConnZ, which links master and slave.
                        var reducer = this.Doc.Create.NewTransitionFitting(connSlave, reducelink);

                        ValidMepCurve(master, mFront);
                        ValidMepCurve(slave, sFront);

                        fitting.CopyInsulationLining(slave, new Element[] { master, slave }, out var ins);
                        result.AddRange(ins);
                        sub.Commit();
                    }
                    catch (ValidMepCurveException)
                    {
                        sub.RollBack();
                        smallTry = true;
                        // A validation failure in the fallback is final: the fallback rolls back
                        // and rethrows the original exception.
                        throw;
                    }
                    catch (Autodesk.Revit.Exceptions.InvalidOperationException ex) when (ex.Message.ToLower().Contains("failed to insert"))
                    {
                        throw new FailedInsertMepFittingException(ex);
                    }
                    catch (Autodesk.Revit.Exceptions.InvalidOperationException ex) when (ex.Message.ToLower().Contains("no routing prefer"))
                    {
                        throw new FailedInsertMepFittingException(ex);
                    }
                    catch (System.Exception ex)
                    {
                        // Any other failure commits whatever the fallback created, then throws the
                        // wrapped exception. Exceptions thrown inside the earlier catch clauses do
                        // not reach this one, because sibling catch blocks never handle each
                        // other's throws.
                        sub.Commit();
                        smallTry = true;
                        throw new Exception("最终尝试钝角/直角弯头失败", ex);
                    }
                }
            }

            this.TryGetMepCurve(this.MasterId, ref master);
            this.TryGetMepCurve(this.SlaveId, ref slave);

            // This point is reached only without an exception. The curves are resolved again and
            // rotated back to the Top orientation captured before the fittings were added.
            ConnectionBase.RectifySelfRotation(master, mOrient);
            ConnectionBase.RectifySelfRotation(slave, sOrient);

            return result;
        }
    }
}
