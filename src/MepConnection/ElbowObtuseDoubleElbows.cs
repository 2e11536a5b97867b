/*
 * Joins two MEP curves whose connector directions are not parallel with a short middle segment and
 * two obtuse elbows. The constructor orders the pair into master and slave by a fixed ranking, so
 * the result does not depend on argument order. Execute first places trial elbows on temporary
 * copies inside a rolled-back subtransaction to measure how far each elbow reaches. It then
 * positions a middle segment of TWO_ELBOW_SHORT_LENGTH between the curves, copied from the slave,
 * and runs ElbowObtuse on each side.
 */
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using System.Collections.Generic;
using System.Linq;
using Wintellect.PowerCollections;

namespace MepConnection
{
    /// <summary>
    /// 钝角双弯连接
    /// </summary>
    /// <seealso cref="MepConnection.ElbowBase" />
    public sealed class ElbowObtuseDoubleElbows : ElbowBase
    {
        public ElbowObtuseDoubleElbows(MEPCurve master, MEPCurve slave, XYZ masConnZ, XYZ slaConnZ) : base(master, slave, masConnZ, slaConnZ)
        {
            // Directions within 0.1 degree of parallel are rejected because their cross product in
            // Execute would be a zero vector and the rotation plane would be undefined.
            if (masConnZ.IsParallelTo(slaConnZ, 0.1.DegToRad()))
            {
                throw new ParallelException("要连接的两个连接件方向平行，不能生成双弯头L型连接");
            }

            // Ranks by smallest angle to a survey axis, then by angle to vertical, then by larger
            // outside roughness, then by lower integer id. The angle keys compare with a loosened
            // tolerance, so near-equal angles fall through to the next key. The id key makes the
            // order total.
            var lst = new List<MEPCurve> {master, slave}
                .OrderBy(x => x.GetDirectionVector().MinAngleToSurveyAxis(), DoubleComparer.AngleComparer * 0.1)
                .ThenBy(x => x.GetDirectionVector().AngleTo(XYZ.BasisZ), DoubleComparer.AngleComparer * 0.1)
                .ThenByDescending(x => x.GetSelfRoughness(SizeType.Outside), DoubleComparer.DefaultRough)
                .ThenBy(x => x.Id.IntegerValue)
                .ToList();

            // Connector directions are keyed by element id so that each one stays with its own
            // curve after the reordering.
            var connZDic = new Dictionary<ElementId, XYZ>() {{master.Id, masConnZ}, {slave.Id, slaConnZ}};

            this.MasterId = lst[0].Id;
            this.MasterConnZ = connZDic[MasterId];
            this.SlaveId = lst[1].Id;
            this.SlaveConnZ = connZDic[SlaveId];
        }

        /// <summary>
        /// 处理L型连接
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<Element> Execute()
        {
            var elbows = new List<Element>();
            MEPCurve masterCutted = null;
            MEPCurve slaveCutted = null;
            MEPCurve middleCutted = null;

            TryGetMepCurve(MasterId, ref masterCutted);
            TryGetMepCurve(SlaveId, ref slaveCutted);

            // Normal of the plane that holds both connector directions; the rotation and the
            // in-plane perpendicular below are both taken about it.
            var perpendicular = MasterConnZ.CrossProduct(SlaveConnZ).Normalize();
            // The master connector direction turned by -45 degrees in that plane gives the axis of
            // the middle segment.
            var masterConnZMirror = Transform.CreateRotation(perpendicular, -45.0.DegToRad()).OfVector(MasterConnZ);
            // In-plane direction at right angles to MasterConnZ, used to measure the sideways
            // offset of the middle segment.
            var masterConnZReverse = MasterConnZ.CrossProduct(perpendicular).Normalize();

            XYZ extoveSum1 = default(XYZ);
            XYZ extoveSum2 = default(XYZ);

            // Trial copies are extended by TEMP_LINE_LENGTH so each trial elbow fits. The rollback
            // discards the copies and trial elbows, and only the two measured vectors survive.
            using (SubTransaction subT = new SubTransaction(Doc))
            {
                subT.Start();

                var cutted1 = masterCutted.CopyMepCurve(XYZ.Zero, -MasterConnZ * TEMP_LINE_LENGTH);
                MEPCurve cutted = slaveCutted.CopyMepCurve(XYZ.Zero, masterConnZMirror * TEMP_LINE_LENGTH);

                var pair1 = TestElbowSize(cutted1, cutted, MasterConnZ, -masterConnZMirror);

                // The difference between the two points that TestElbowSize returns for the
                // master-side trial.
                extoveSum1 = pair1.Second - pair1.First;

                var cutted2 = slaveCutted.CopyMepCurve(XYZ.Zero, -SlaveConnZ * TEMP_LINE_LENGTH);
                cutted = slaveCutted.CopyMepCurve(XYZ.Zero, -masterConnZMirror * TEMP_LINE_LENGTH);

                // Repeats the measurement for the slave side, with the middle direction reversed.
                var pair2 = TestElbowSize(cutted2, cutted, SlaveConnZ, masterConnZMirror);

                extoveSum2 = pair2.Second - pair2.First;

                subT.RollBack();
            }

            // Vector from the master elbow's reach to the slave elbow's reach when the middle
            // segment has length TWO_ELBOW_SHORT_LENGTH. Its component along masterConnZReverse is
            // how far the master line must be shifted sideways.
            var extove1_to_extove2 = extoveSum1 + masterConnZMirror * TWO_ELBOW_SHORT_LENGTH - extoveSum2;
            var height = extove1_to_extove2.DotProduct(masterConnZReverse);

            // An unbound line parallel to MasterConnZ, shifted by that height from the master's
            // midpoint. Its nearest point to the slave's centerline anchors the middle segment.
            var direction = Line.CreateUnbound(masterCutted.Midpoint() + masterConnZReverse * height, MasterConnZ);
            var pair = slaveCutted.GetLine().GetOverlappedPoints(direction);

            // point1 moves the anchor by the slave elbow's reach, and point2 lies
            // TWO_ELBOW_SHORT_LENGTH back along the middle axis, fixing the segment's length.
            var point1 = pair.First + extoveSum2;
            var point2 = point1 - (masterConnZMirror * TWO_ELBOW_SHORT_LENGTH);

            middleCutted = slaveCutted.CopyMepCurve(point2, point1);

            // The middle segment is reported only when the copy produced a valid element.
            if (middleCutted != null && middleCutted.IsValidObject)
            {
                elbows.Add(middleCutted);
            }

            // The master-side elbow treats the middle segment's connector as facing against the
            // middle axis, while the slave-side elbow uses the opposite facing.
            var elb1 = new ElbowObtuse(masterCutted, middleCutted, MasterConnZ, -masterConnZMirror);

            var masterElbows = elb1.Execute();
            var masterElbow = masterElbows.FirstOrDefault(x => x is FamilyInstance fi && fi.IsMepElbow());

            elbows.AddRange(masterElbows);

            var elb2 = new ElbowObtuse(slaveCutted, middleCutted, SlaveConnZ, masterConnZMirror);

            var slaveElbows = elb2.Execute();
            var slaveElbow = slaveElbows.FirstOrDefault(x => x is FamilyInstance fi && fi.IsMepElbow());

            elbows.AddRange(slaveElbows);

            // The list holds the middle segment first, then the master-side results, then the
            // slave-side results.
            return elbows;
        }
    }
}
