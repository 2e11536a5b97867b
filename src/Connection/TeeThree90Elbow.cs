/*
 * Connects an oblique slave to two masters. A short new stub is attached to master1 by a
 * perpendicular tee, and an obtuse elbow joins the stub back to the slave. The constructor rejects
 * a slave that is perpendicular to master1. Execute first measures the tee and elbow sizes on a
 * temporary copy inside a nested sub-transaction that is rolled back. It then sizes the stub from
 * those measurements and builds both fittings in one committed sub-transaction. A tee failure
 * whose message carries the expected markers is rethrown as a lack-of-space error.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using Wintellect.PowerCollections;

namespace Connection
{
    /// <summary>
    ///     三管连接三通主支垂直连接下T连接
    /// </summary>
    public sealed class TeeThree90Elbow : TeeThreeBase
    {
        /// <inheritdoc />
        /// <summary>
        /// </summary>
        /// <param name="master1"></param>
        /// <param name="master2"></param>
        /// <param name="slave"></param>
        public TeeThree90Elbow(MEPCurve master1, MEPCurve master2, MEPCurve slave) : base(master1, master2, slave)
        {
            if (MasterConnZ1.IsPerpendicularTo(SlaveConnZ))
                throw new InvalidOperationException("三管斜三通传入的干管与支管垂直");
        }

        /// <summary>
        ///     计算所需主从连接偏移量，先生成主管与新从管垂直连接的正三通，再生成连接从管的弯头
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<Element> Execute()
        {
            var created = new List<Element>();
            MEPCurve master1 = null, master2 = null, slave = null;
            using (var sub = new SubTransaction(Doc))
            {
                sub.Start();
                TryGetMepCurve(MasterId1, ref master1);
                TryGetMepCurve(MasterId2, ref master2);
                TryGetMepCurve(SlaveId, ref slave);
                // sideDir is taken from master1 relative to the reversed slave direction, with the
                // round variant used for round masters; it sets the direction the stub leaves the
                // master.
                var sideDir = master1.IsRound() ? master1.GetRoundSideVector(-SlaveConnZ) : master1.GetSideVector(-SlaveConnZ);

                double sizeBoth, sizeElbow, lengthSlave;
                // The nested sub-transaction exists only for measuring; the rollback at its end
                // removes the temporary copy and any trial fittings.
                using (var sub2 = new SubTransaction(Doc))
                {
                    sub2.Start();
                    // The trial curve starts at the slave midpoint and runs TEMP_LINE_LENGTH
                    // against sideDir.
                    var guessMepCurve = slave.CopyMepCurve(slave.MiddlePoint(),
                        slave.MiddlePoint() - sideDir * TEMP_LINE_LENGTH);
                    sizeBoth = TestTeeSize(master1, guessMepCurve, sideDir);
                    sizeElbow = TestElbowSize(guessMepCurve, slave, sideDir, SlaveConnZ, sideDir);
                    sub2.RollBack();
                }
                // Example: with sizeBoth 0.5 and sizeElbow 0.3, the stub is 0.8 plus SHORT_LENGTH,
                // leaving a straight piece between the two fittings.
                lengthSlave = sizeBoth + sizeElbow + SHORT_LENGTH;
                var newLine = CalcShortLine(master1, slave, sideDir, lengthSlave);
                var newMepCurve = slave.CopyMepCurve(newLine);
                var newMepCurveId = newMepCurve.Id;
                try
                {
                    var doTee = new TeeThreePerpendicular(master1, master2, newMepCurve);
                    created.AddRange(doTee.Execute());
                    // The elbow joins the slave's connection side to the stub, using the stub's
                    // own direction vector.
                    var doObtuse = new ElbowObtuse(slave, newMepCurve, SlaveConnZ,
                        newMepCurve.GetDirectionVector());
                    created.AddRange(doObtuse.Execute());
                    created.Add(Doc.GetElement(newMepCurveId));
                }
                catch (InvalidOperationException defaultStrike)
                    when (defaultStrike.Message.Contains("不满足") && defaultStrike.Message.Contains("T"))
                {
                    var farEnd1 = master1.GetLine().GetFarEndPointTo(master2.MiddlePoint());
                    var farEnd2 = master2.GetLine().GetFarEndPointTo(master1.MiddlePoint());
                    var shortestVector1 = newMepCurve.GetLine().ShortestVectorFrom(farEnd1);
                    var shortestVector2 = newMepCurve.GetLine().ShortestVectorFrom(farEnd2);
                    var plane = PlaneRevit.CreateByNormalAndOrigin(
                        master1.GetDirectionVector().CrossProduct(newMepCurve.GetDirectionVector()),
                        master1.MiddlePoint());

                    var proj1 = shortestVector1.VectorProject(plane);
                    var proj2 = shortestVector2.VectorProject(plane);
                    // The original exception is passed as the inner exception, so its details are
                    // kept.
                    throw new InvalidOperationException(
                        @"空间不足以生成正三通加弯头的T型连接",
                        defaultStrike);
                }
                // Reached only when both fittings succeed; a thrown exception skips the commit.
                sub.Commit();
            }

            return created;
        }
    }
}
