/*
 * Connects a slave to two masters through a climb segment. A copied slave piece runs from
 * master1's line toward the slave along a computed climb direction. That piece is joined to the
 * slave by an obtuse elbow and to the masters by a perpendicular tee. The constructor reads the
 * overlap between the master1 and slave centerlines and derives ClimbAngle and ClimbConnZ from it.
 * It rejects overlaps no longer than SHORT_LENGTH, and a non-round slave when the masters are not
 * both perpendicular to it. Execute uses these two values, so it depends on the constructor having
 * set them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using Wintellect.PowerCollections;
using Line = Autodesk.Revit.DB.Line;

namespace Connection
{
    /// <summary>
    ///     三管之三通带摇身至下方的连接
    /// </summary>
    public sealed class TeeThreeClimbElbow : TeeThreeBase
    {
        /// <inheritdoc />
        /// <summary>
        /// </summary>
        /// <param name="master1"></param>
        /// <param name="master2"></param>
        /// <param name="slave"></param>
        /// <param name="angle"></param>
        /// <exception cref="T:System.NotSupportedException"></exception>
        public TeeThreeClimbElbow(MEPCurve master1, MEPCurve master2, MEPCurve slave, double angle = Math.PI / 2)
            : base(master1, master2, slave)
        {
            MEPCurve m1 = null, m2 = null, s = null;
            TryGetMepCurve(MasterId1, ref m1);
            TryGetMepCurve(MasterId2, ref m2);
            TryGetMepCurve(SlaveId, ref s);
            var eleList = new List<MEPCurve> {m1, m2, s};
            // farEnd holds the overlap points of the master1 and slave centerlines; their
            // difference, taken from Second to First, sets the climb direction below.
            var farEnd = m1.GetLine().GetOverlapedPoints(s.GetLine());
            var overlapedLength = farEnd.First - farEnd.Second;

            // The overlap must be longer than SHORT_LENGTH, with a 1e-9 tolerance; otherwise there
            // is no room for the climb piece.
            if (!overlapedLength.GetLength().GreaterThan(SHORT_LENGTH, 1e-9))
                throw new InvalidOperationException(@"主管与从管的中心线太靠近，无法生成贯通连接");
            angle = AngleUtils.ToAcute2(angle);
            // The angle argument only takes effect when both masters are centre-perpendicular to
            // the slave and all three curves are round; every other accepted case uses a right
            // angle along the overlap vector.
            if (m1.IsCenterPerpendicularTo(s) && m2.IsCenterPerpendicularTo(s))
            {
                if (eleList.All(e => e.IsRound()))
                {
                    ClimbAngle = angle;
                    // ClimbConnZ is SlaveConnZ turned toward the overlap vector by the folded
                    // angle, then normalized.
                    ClimbConnZ = SlaveConnZ.RotateTo(overlapedLength, ClimbAngle).Normalize();
                }
                else
                {
                    ClimbAngle = Math.PI / 2;
                    ClimbConnZ = overlapedLength.Normalize();
                }
            }
            else
            {
                if (s.IsRound())
                {
                    ClimbAngle = Math.PI / 2;
                    ClimbConnZ = overlapedLength.Normalize();
                }
                else
                {
                    // Non-perpendicular layouts are only supported for a round slave.
                    throw new NotSupportedException(@"T型贯通连接的主从管不垂直时，从管必须为圆管");
                }
            }
        }

        /// <summary>
        ///     上翻的角度
        /// </summary>
        public double ClimbAngle { get; private set; }

        /// <summary>
        ///     上翻的方向
        /// </summary>
        public XYZ ClimbConnZ { get; private set; }

        /// <inheritdoc />
        public override IEnumerable<Element> Execute()
        {
            var created = new List<Element>();
            MEPCurve master1 = null, master2 = null, slave = null, tSlave = null;
            using (var sub = new SubTransaction(Doc))
            {
                sub.Start();
                TryGetMepCurve(MasterId1, ref master1);
                TryGetMepCurve(MasterId2, ref master2);
                TryGetMepCurve(SlaveId, ref slave);

                var xyz1 = master1.GetDirectionVector().Normalize();
                var xyz2 = master2.GetDirectionVector().Normalize();
                var xyz3 = slave.GetDirectionVector().Normalize();
                // The plane's normal is the cross product of SlaveConnZ and ClimbConnZ, so both
                // directions lie in the plane, which passes through the slave midpoint.
                var plane = PlaneRevit.CreateByNormalAndOrigin(SlaveConnZ.CrossProduct(ClimbConnZ),
                    slave.MiddlePoint());
                // firstPoint is where master1's unbounded centerline pierces that plane; this is
                // where the tee will sit.
                var firstPoint = plane.Intersect(master1.GetLine().GetUnbound());
                // secondPoint is where a line from firstPoint along ClimbConnZ meets the slave
                // centerline, the end where the elbow goes.
                var secondPoint = Line.CreateUnbound(firstPoint, ClimbConnZ)
                    .UnboundIntersect(slave.GetLine());
                tSlave = slave.CopyMepCurve(firstPoint, secondPoint);
                // The direction is recorded before any fitting is made, so the ValidMepCurve calls
                // after each step compare tSlave against it.
                var xyz4 = tSlave.GetDirectionVector().Normalize();
                // The elbow joins the slave, facing SlaveConnZ, to the tSlave end facing against
                // ClimbConnZ; it is built before the tee.
                var doObtuse = new ElbowObtuse(slave, tSlave, SlaveConnZ, -ClimbConnZ);
                var created2 = doObtuse.Execute();
                ValidMepCurve(tSlave, xyz4);
                created.AddRange(created2);

                // The tee is built on tSlave, not on the original slave, which is now connected
                // only through the elbow.
                var doTee = new TeeThreePerpendicular(master1, master2, tSlave);
                created2 = doTee.Execute();
                ValidMepCurve(tSlave, xyz4);
                created.AddRange(created2);

                // The elbow and tee are committed together; an exception in either skips the
                // commit.
                sub.Commit();
            }

            return created;
        }
    }
}
