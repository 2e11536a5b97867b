/*
 * Joins two MEP curves whose connector directions meet at an acute angle by inserting a straight
 * bridge segment with an obtuse elbow at each end. The constructor rejects pairs that are not
 * acute. Execute measures elbow allowances in two rolled-back trials, sizes the bridge from them,
 * and then hands each end of the bridge to ElbowObtuse, all inside one outer sub-transaction.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using RevitCommon.Attr;

namespace Connection
{
    /// <summary>
    /// 锐角弯头连接
    /// </summary>
    /// <seealso cref="ConnectionBase" />
    public sealed class ElbowAcute : ElbowBase
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="master">The master.</param>
        /// <param name="slave">The slave.</param>
        /// <param name="masConnZ">The mas conn z.</param>
        /// <param name="slaConnZ">The sla conn z.</param>
        /// <exception cref="System.InvalidOperationException">要连接的两个连接件夹角大于等于90度</exception>
        [CutProjSec]
        public ElbowAcute(MEPCurve master, MEPCurve slave, XYZ masConnZ, XYZ slaConnZ)
            : base(master, slave, masConnZ, slaConnZ)
        {
            // The converted angle must be strictly below π/2 within a 1e-9 tolerance. An angle of
            // exactly π/2 fails LessThan and throws, and ElbowObtuse accepts that case.
            var angle = AngleUtils.ToObtuse(MasterConnZ.AngleTo(SlaveConnZ));
            if (!angle.LessThan(Math.PI / 2, 1E-09))
            {
                throw new InvalidOperationException("要连接的两个连接件夹角大于等于90度，不能生成锐角弯头。");
            }
        }

        /// <summary>
        /// 执行连接操作
        /// </summary>
        /// <returns>如果执行成功，则返回值有意义</returns>
        [CutProjSec]
        public override IEnumerable<Element> Execute()
        {
            var result = new List<Element>();

            MEPCurve master = null;
            MEPCurve slave = null;
            MEPCurve bridge = null;

            // This sub-transaction is committed only after both obtuse elbows return, so an
            // exception from either leaves it uncommitted.
            using (var sub = new SubTransaction(Doc))
            {
                sub.Start();

                this.TryGetMepCurve(this.MasterId, ref master);
                this.TryGetMepCurve(this.SlaveId, ref slave);

                var connMaster = master.GetConnectorByVector(this.MasterConnZ, ConnectorType.End);
                var connSlave = slave.GetConnectorByVector(this.SlaveConnZ);

                // The bridge direction comes from the master's side, toward the opposite of
                // SlaveConnZ, and round masters use a separate helper. The trials and both elbows
                // use this vector with opposite signs at each end.
                var bridgeZ = master.IsRound() ? master.GetRoundSideVector(-this.SlaveConnZ) : master.GetSideVector(-this.SlaveConnZ);

                // 试探从主管道向桥接线生成的距离
                var onRealMainDistance = 0.0;
                // In the first trial, a temporary copy of the slave laid from the master's end
                // connector along bridgeZ lets TestElbowSize measure the master-side elbow
                // allowance. The rollback then discards everything the trial created.
                using (var sub2 = new SubTransaction(this.Doc))
                {
                    sub2.Start();

                    // Curves and connectors are looked up again from the stored ids, so each step
                    // works from the ids rather than from objects obtained before the
                    // sub-transaction began.
                    this.TryGetMepCurve(this.MasterId, ref master);
                    this.TryGetMepCurve(this.SlaveId, ref slave);
                    connMaster = master.GetConnectorByVector(this.MasterConnZ, ConnectorType.End);
                    connSlave = slave.GetConnectorByVector(this.SlaveConnZ);

                    var temp = slave.CopyMepCurve(Line.CreateBound(connMaster.Origin, connMaster.Origin + bridgeZ * TEMP_LINE_LENGTH));
                    onRealMainDistance = TestElbowSize(master, temp, this.MasterConnZ, -bridgeZ, -bridgeZ);
                    sub2.RollBack();
                }

                // 试探从副管道向桥接线生成的距离
                var realMainDistance = 0.0;
                // The second trial mirrors the first from the slave's end, laying the temporary
                // segment along -bridgeZ.
                using (var sub2 = new SubTransaction(this.Doc))
                {
                    sub2.Start();

                    this.TryGetMepCurve(this.MasterId, ref master);
                    this.TryGetMepCurve(this.SlaveId, ref slave);
                    connMaster = master.GetConnectorByVector(this.MasterConnZ, ConnectorType.End);
                    connSlave = slave.GetConnectorByVector(this.SlaveConnZ);

                    var temp = slave.CopyMepCurve(Line.CreateBound(connSlave.Origin, connSlave.Origin - bridgeZ * TEMP_LINE_LENGTH));
                    realMainDistance = TestElbowSize(slave, temp, this.SlaveConnZ, bridgeZ, bridgeZ);
                    sub2.RollBack();
                }

                this.TryGetMepCurve(this.MasterId, ref master);
                this.TryGetMepCurve(this.SlaveId, ref slave);
                connMaster = master.GetConnectorByVector(this.MasterConnZ, ConnectorType.End);
                connSlave = slave.GetConnectorByVector(this.SlaveConnZ);

                // The bridge length is both allowances plus SHORT_LENGTH. For example, allowances
                // of 0.3 and 0.4 give 0.7 + SHORT_LENGTH, which leaves a short straight piece
                // between the elbows.
                var fliper = CalcShortLine(master, slave, bridgeZ, onRealMainDistance + SHORT_LENGTH + realMainDistance);
                bridge = slave.CopyMepCurve(fliper);

                // Each ElbowObtuse constructor re-checks its own angle and throws if a joint would
                // still be acute. The bridge direction is passed as -bridgeZ here and as bridgeZ
                // below.
                var obtuse1 = new ElbowObtuse(master, bridge, this.MasterConnZ, -bridgeZ);
                result.AddRange(obtuse1.Execute());

                var obtuse2 = new ElbowObtuse(slave, bridge, this.SlaveConnZ, bridgeZ);
                result.AddRange(obtuse2.Execute());

                sub.Commit();
            }
            return result;
        }

        [CutProjSec]
        private static Line CalcLine(
            MEPCurve m,
            MEPCurve s,
            XYZ mc,
            XYZ sc)
        {
            var mcon = m.GetConnectorByVector(mc);
            var scon = s.GetConnectorByVector(sc);
            var mHalf = m.IsRound() ? m.GetRoundSideVector(-sc) : m.GetSideVector(-sc);

            var mProj2s = scon.Origin.UnboundProject(m.GetLine());
            var mFirstPoint = (mProj2s - mcon.Origin).IsZeroLength() || (mProj2s - mcon.Origin).IsSameDirectionAs(mc) ? mcon.Origin : mProj2s;
            var clone = Line.CreateUnbound(mFirstPoint, mHalf);
            var mSecondPoint = s.GetLine().GetOverlapedPoints(clone).Second;

            var line = Line.CreateBound(mFirstPoint, mSecondPoint);

            return line;
        }
    }
}
