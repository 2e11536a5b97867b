/*
 * Picks a tee strategy for a branch meeting two mains by comparing connector directions. A branch
 * direction that is not perpendicular to both mains goes to TeeThreeTilt, with TeeThree90Elbow as
 * the fallback when that throws CannotModifyConnectorException. A branch perpendicular to both
 * mains goes straight to TeeThreePerpendicular. Each attempt runs in its own subtransaction and
 * reloads the curves from the stored ids.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace MepConnection
{
    /// <summary>
    ///     支管与干管垂直的正三通连接类
    /// </summary>
    public sealed class TeeThreePerpendicularTilt : TeeThreeBase
    {
        public TeeThreePerpendicularTilt(MEPCurve master1, MEPCurve master2, MEPCurve slave) : base(master1, master2,
            slave)
        {
        }

        public override IEnumerable<Element> Execute()
        {
            List<Element> result = new List<Element>();
            MEPCurve curve1 = null;
            MEPCurve curve2 = null;
            MEPCurve curve3 = null;
            // Perpendicularity is judged on the stored connector directions, and one
            // non-perpendicular main is enough to take the tilt path.
            if (!this.SlaveConnZ.IsPerpendicularTo(this.MasterConnZ1) ||
                !this.SlaveConnZ.IsPerpendicularTo(this.MasterConnZ2))
            {
                bool isFitting = true;
                //支管不垂直的三通
                using (var sub = new SubTransaction(this.Doc))
                {
                    sub.Start();
                    this.TryGetMepCurve(this.MasterId1, out curve1);
                    this.TryGetMepCurve(this.MasterId2, out curve2);
                    this.TryGetMepCurve(this.SlaveId, out curve3);
                    try
                    {
                        var teeThreeTilt = new TeeThreeTilt(curve1, curve2, curve3);
                        IEnumerable<Element> list = teeThreeTilt.Execute();
                        sub.Commit();
                        result.AddRange(list);
                        isFitting = false;
                    }
                    catch (CannotModifyConnectorException)
                    {
                        // Only CannotModifyConnectorException is caught; the rollback restores the
                        // curves before the elbow attempt, and any other exception leaves the
                        // method.
                        isFitting = true;
                        sub.RollBack();
                    }
                }

                //支管不垂直的三通失败
                if (isFitting)
                {
                    using (var sub = new SubTransaction(this.Doc))
                    {
                        sub.Start();
                        this.TryGetMepCurve(this.MasterId1, out curve1);
                        this.TryGetMepCurve(this.MasterId2, out curve2);
                        this.TryGetMepCurve(this.SlaveId, out curve3);
                        var teeThree90Elbow = new TeeThree90Elbow(curve1, curve2, curve3);
                        var list = teeThree90Elbow.Execute();
                        sub.Commit();
                        result.AddRange(list);
                        isFitting = false;
                    }
                }
            }
            else
            {
                //支管垂直的三通
                using (var sub = new SubTransaction(this.Doc))
                {
                    sub.Start();
                    this.TryGetMepCurve(this.MasterId1, out curve1);
                    this.TryGetMepCurve(this.MasterId2, out curve2);
                    this.TryGetMepCurve(this.SlaveId, out curve3);
                    // The constructor applies its own centerline perpendicularity check and throws
                    // InvalidOperationException when that check fails. This exception is not
                    // caught here.
                    var teeThreePerpendicular = new TeeThreePerpendicular(curve1, curve2, curve3);
                    IEnumerable<Element> list = teeThreePerpendicular.Execute();
                    sub.Commit();
                    result.AddRange(list);
                }
            }

            return result;
        }
    }
}
