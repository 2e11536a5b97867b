/*
 * Joins two curves whose centerlines are offset with a middle segment, copied from the slave, that
 * runs from the master's line toward the slave's line along a climb direction. An ElbowObtuse
 * joins each side. The constructor rejects unsupported or zero-offset geometry and computes the
 * climb direction. Execute builds the segment and elbows in one subtransaction, checking curve
 * directions after each elbow.
 */
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using System;
using System.Collections.Generic;

namespace MepConnection
{
    /// <summary>
    /// 共面的 L 连接 - 双弯头，生成8字型管件
    /// </summary>
    /// <seealso cref="MepConnection.ElbowBase" />
    public sealed class LTwoElbowClimb : ElbowBase
    {
        private readonly double climbAngle;
        private readonly XYZ climbConnZ;

        public LTwoElbowClimb(MEPCurve master, MEPCurve slave, XYZ masConnZ, XYZ slaConnZ,
            double angle = Math.PI * 0.5) : base(master, slave, masConnZ, slaConnZ)
        {
            // The angle is normalised with ToAcute2 before any checks.
            this.climbAngle = angle.ToAcute2();

            MEPCurve masterCutted = null;
            MEPCurve slaveCutted = null;

            TryGetMepCurve(MasterId, ref masterCutted);
            TryGetMepCurve(SlaveId, ref slaveCutted);

            // The exception is thrown only when the centerlines are not perpendicular and the
            // slave is not round.
            if (!masterCutted.IsCenterPerpendicularTo(slaveCutted) && !slaveCutted.IsRound())
            {
                throw new NotSupportedException("仅当支管是圆管时才支持非垂直的L型贯通连接");
            }

            var pair = masterCutted.GetLine().GetOverlappedPoints(slaveCutted.GetLine());

            // Coinciding nearest points mean the centerlines meet, so there is no offset to climb
            // and construction fails.
            if (pair.First.IsAlmostEqualTo(pair.Second, 1e-6))
            {
                this.climbAngle = 0;
                this.climbConnZ = XYZ.Zero;
                throw new InvalidOperationException("L型双弯头连接的主从管的中心线共面");
            }

            // A round pair derives the climb direction with RotateTo. Any other pair climbs along
            // the raw offset vector at a right angle.
            if (masterCutted.IsRound() && slaveCutted.IsRound())
            {
                this.climbAngle = angle.ToAcute2();
                this.climbConnZ = this.SlaveConnZ.RotateTo(pair.First - pair.Second, ClimbAngle);
            }
            else
            {
                var height = pair.First - pair.Second;
                this.climbAngle = Math.PI*0.5;
                this.climbConnZ = height;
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
        /// 处理L型共面且斜向连接
        /// 管件方向相反（或平行）
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<Element> Execute()
        {
            var elbows = new List<Element>();
            MEPCurve masterCutted = null;
            MEPCurve slaveCutted = null;
            MEPCurve middleCutted = null;

            XYZ dirMaster;
            XYZ dirSlaveRaw;

            using (SubTransaction subT = new SubTransaction(Doc))
            {
                subT.Start();

                TryGetMepCurve(MasterId, ref masterCutted);
                TryGetMepCurve(SlaveId, ref slaveCutted);

                dirMaster = masterCutted.GetDirectionVector().Normalize();
                dirSlaveRaw = slaveCutted.GetDirectionVector().Normalize();

                // p1 is the point on the master's centerline nearest the slave's line.
                var pair = masterCutted.GetLine().GetOverlappedPoints(slaveCutted.GetLine(), 0.01.DegToRad());
                var p1 = pair.First;

                // From p1 along the climb direction, p2 is found on the slave's line, and the
                // middle segment spans p2 to p1.
                var connMaster = Line.CreateUnbound(p1, ClimbConnZ);
                var pair1 = connMaster.GetOverlappedPoints(slaveCutted.GetLine(), 0.01.DegToRad());
                var p2 = pair1.First;

                middleCutted = slaveCutted.CopyMepCurve(p2, p1);

                var dirMiddle = middleCutted.GetDirectionVector().Normalize();
                // On the slave side the middle connector faces against ClimbConnZ, and on the
                // master side it faces along it.
                ElbowObtuse elbMiddle = new ElbowObtuse(slaveCutted, middleCutted, SlaveConnZ, -ClimbConnZ);
                var slaveElbows = elbMiddle.Execute();
                // The middle segment is checked after both elbows because each elbow modifies it.
                ValidMepCurve(middleCutted, dirMiddle);
                ValidMepCurve(slaveCutted, dirSlaveRaw);
                elbows.AddRange(slaveElbows);

                ElbowObtuse elbMaster = new ElbowObtuse(masterCutted, middleCutted, MasterConnZ, ClimbConnZ);
                var masterElbows = elbMaster.Execute();
                ValidMepCurve(middleCutted, dirMiddle);
                ValidMepCurve(masterCutted, dirMaster);

                elbows.AddRange(masterElbows);

                subT.Commit();
            }

            // Only the elbow results are returned; the middle segment is not added to the list.
            return elbows;
        }
    }
}
