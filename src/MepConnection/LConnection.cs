/*
 * Builds an L joint between two curves. The constructor measures the offset between their
 * centerlines and derives a climb direction and angle from it. When there is an offset, Execute
 * first tries LTwoElbowClimb inside its own subtransaction. If that attempt raises
 * MepCurveException, or if there is no offset at all, it falls back to ElbowTwo. Both attempts are
 * nested in one outer subtransaction that is committed at the end.
 */
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using System;
using System.Collections.Generic;

namespace MepConnection
{
    /// <summary>
    /// 共面的 L 连接
    /// </summary>
    /// <seealso cref="MepConnection.ElbowBase" />
    public sealed class LConnection : ElbowBase
    {
        /// <summary>
        /// Zero when the centerlines meet within SHORT_LENGTH. Otherwise it is the caller's angle
        /// or a right angle.
        /// </summary>
        private readonly double climbAngle;
        /// <summary>
        /// The zero vector means there is no climb, and Execute tests exactly this to pick the
        /// fallback path.
        /// </summary>
        private readonly XYZ climbConnZ;

        public LConnection(MEPCurve master, MEPCurve slave, XYZ masConnZ, XYZ slaConnZ,
            double angle = Math.PI * 0.5) : base(master, slave, masConnZ, slaConnZ)
        {
            MEPCurve masterCutted = null;
            MEPCurve slaveCutted = null;

            TryGetMepCurve(MasterId, ref masterCutted);
            TryGetMepCurve(SlaveId, ref slaveCutted);

            var pair = masterCutted.GetLine().GetOverlappedPoints(slaveCutted.GetLine());
            var height = pair.First - pair.Second;
            if (height.GetLength().GreaterThan(ConnectionBase.SHORT_LENGTH, Constants.Epsilon))
            {
                // Only a pair of round curves with perpendicular connectors uses the caller's
                // angle, through RotateTo from SlaveConnZ toward the offset. Any other pair climbs
                // straight along the offset at a right angle.
                if (masterCutted.IsRound() && slaveCutted.IsRound() &&
                    masConnZ.IsPerpendicularTo(slaConnZ, ConnectionBase.ANGLE_TOLERANCE))
                {
                    this.climbAngle = angle;
                    this.climbConnZ = this.SlaveConnZ.RotateTo(pair.First - pair.Second, ClimbAngle);
                }
                else
                {
                    this.climbAngle = Math.PI*0.5;
                    this.climbConnZ = pair.First - pair.Second;
                }
            }
            else
            {
                this.climbAngle = 0;
                this.climbConnZ = XYZ.Zero;
            }
        }

        public double ClimbAngle
        {
            get { return climbAngle; }
        }

        public XYZ ClimbConnZ
        {
            get { return climbConnZ; }
        }

        /// <summary>
        /// 处理L型连接
        /// 管件方向相反（或平行）
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<Element> Execute()
        {
            var elbows = new List<Element>();
            MEPCurve masterCutted = null;
            MEPCurve slaveCutted = null;

            using (var subT = new SubTransaction(Doc))
            {
                subT.Start();
                TryGetMepCurve(MasterId, ref masterCutted);
                TryGetMepCurve(SlaveId, ref slaveCutted);

                var dirMaster = masterCutted.GetDirectionVector().Normalize();
                var dirSlave = slaveCutted.GetDirectionVector().Normalize();

                // True means the ElbowTwo fallback must run. It starts true for the zero-offset
                // case.
                var doubleI = true;
                if (!this.ClimbConnZ.IsZeroLength())
                {
                    doubleI = false;
                    // The climb attempt gets its own subtransaction so that a failure can undo
                    // only its changes.
                    using (var subT1 = new SubTransaction(Doc))
                    {
                        subT1.Start();
                        try
                        {
                            // The curves are re-read by id so the attempt works on the current
                            // elements.
                            TryGetMepCurve(MasterId, ref masterCutted);
                            TryGetMepCurve(SlaveId, ref slaveCutted);

                            var l2 = new LTwoElbowClimb(masterCutted, slaveCutted, MasterConnZ, SlaveConnZ, ClimbAngle);
                            var doubles = l2.Execute();
                            // Regeneration updates the geometry before the direction checks below
                            // compare it with the directions saved before the attempt.
                            this.Doc.Regenerate();

                            // A MepCurveException from anywhere in this block, including these
                            // checks, leads to the catch.
                            ValidMepCurve(masterCutted, dirMaster);
                            ValidMepCurve(slaveCutted, dirSlave);

                            subT1.Commit();
                            elbows.AddRange(doubles);
                            doubleI = false;
                        }
                        catch (MepCurveException)
                        {
                            // The rollback removes everything the climb attempt made, and the
                            // cleared list drops its results before the fallback.
                            doubleI = true;
                            elbows.Clear();
                            subT1.RollBack();
                        }
                    }
                }

                if (doubleI)
                {
                    using (var subT2 = new SubTransaction(Doc))
                    {
                        subT2.Start();

                        // The curves are re-read again, since the rolled-back attempt may have
                        // left the held references stale.
                        TryGetMepCurve(MasterId, ref masterCutted);
                        TryGetMepCurve(SlaveId, ref slaveCutted);

                        var db = new ElbowTwo(masterCutted, slaveCutted, MasterConnZ, SlaveConnZ);
                        var slaveElbows = db.Execute();

                        elbows.AddRange(slaveElbows);
                        subT2.Commit();
                    }
                }

                subT.Commit();
            }

            return elbows;
        }
    }
}
