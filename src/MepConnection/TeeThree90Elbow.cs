/*
 * Joins two collinear mains and an oblique branch using a perpendicular tee, a short straight
 * segment and an obtuse elbow. The constructor rejects a branch perpendicular to the mains.
 * Execute first measures the tee and elbow sizes on a temporary copy of the branch and rolls that
 * copy back. It then sizes and copies a short segment from the branch, runs TeeThreePerpendicular
 * on the mains and that segment, and then runs ElbowObtuse between the original branch and the
 * segment. The result holds both connections' elements followed by the short segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using Line = Autodesk.Revit.DB.Line;

namespace MepConnection
{
    public sealed class TeeThree90Elbow : TeeThreeBase
    {
        public TeeThree90Elbow(MEPCurve master1, MEPCurve master2, MEPCurve slave)
            : base(master1, master2, slave)
        {
            if (MasterConnZ1.IsPerpendicularTo(SlaveConnZ))
            {
                throw new InvalidOperationException("三管斜三通传入的干管与支管垂直");
            }
        }

        public override IEnumerable<Element> Execute()
        {
            var ret = new List<Element>();
            MEPCurve masElem1 = null, masElem2 = null, slaElem = null;
            using (var trans = new SubTransaction(Doc))
            {
                trans.Start();

                TryGetMepCurve(MasterId1, out masElem1);
                TryGetMepCurve(MasterId2, out masElem2);
                TryGetMepCurve(SlaveId, out slaElem);

                // The direction used to lay out the short segment is taken from the first main
                // toward the side facing -SlaveConnZ, with a separate calculation for round
                // curves.
                var temp中线加长方向 = (masElem1.IsRound()
                    ? masElem1.GetRoundSideVector(-SlaveConnZ)
                    : masElem1.GetSideVector(-SlaveConnZ));

                double temp直通长度, temp斜角长度, 短段总长度;
                Line temp短段新线;
                MEPCurve temp支线元素;
                using (var tempTrans = new SubTransaction(Doc))
                {
                    tempTrans.Start();

                    // A throwaway copy of the branch runs from its midpoint TEMP_LINE_LENGTH along
                    // the opposite of that direction, only so the tee and elbow sizes can be
                    // tested against it.
                    var temp伪直通中线 = MepCurveExt.CopyMepCurve(slaElem,
                        slaElem.Midpoint(),
                        slaElem.Midpoint() - temp中线加长方向 * TEMP_LINE_LENGTH);

                    temp直通长度 = TestTeeSize(masElem1, temp伪直通中线, temp中线加长方向);

                    var msa1 = TestElbowSize(temp伪直通中线, slaElem,
                        temp中线加长方向, SlaveConnZ);

                    // The elbow's extent is measured as the projection of the difference of its
                    // two test points onto the normalized layout direction.
                    temp斜角长度 = (msa1.Second - msa1.First).DotProduct(temp中线加长方向.Normalize());

                    // Rolling back discards the throwaway copy and the test fittings; only the two
                    // measured lengths survive.
                    tempTrans.RollBack();
                }

                // For example, a tee length of 0.5 and an elbow length of 0.3 give 0.8 plus
                // SHORT_LENGTH.
                短段总长度 = temp直通长度 + temp斜角长度 + SHORT_LENGTH;
                temp短段新线 = CalcShortLine(masElem1, slaElem, temp中线加长方向, 短段总长度);
                temp支线元素 = MepCurveExt.CopyMepCurve(slaElem, temp短段新线);
                // After both connections have run, the short segment is fetched again by this id
                // and added last to the result.
                var TEMP_Id = temp支线元素.Id;

                try
                {
                    {
                        var temp直通 = new TeeThreePerpendicular(masElem1, masElem2, temp支线元素);
                        ret.AddRange(temp直通.Execute());
                    }

                    {
                        var temp斜角 = new ElbowObtuse(slaElem, temp支线元素,
                            SlaveConnZ, temp支线元素.GetDirectionVector());
                        ret.AddRange(temp斜角.Execute());
                    }

                    // This line is reached only when both the tee and the elbow have succeeded.
                    ret.Add(Doc.GetElement(TEMP_Id));
                }
                catch (InvalidOperationException e) when (e.Message.Contains("不满足") && e.Message.Contains("T"))
                {
                    var p1 = masElem1.GetLine().GetFarEndPointTo(masElem2.Midpoint());
                    var p2 = masElem2.GetLine().GetFarEndPointTo(masElem1.Midpoint());
                    var vec1 = temp支线元素.GetLine().ShortestVectorFrom(p1);
                    var vec2 = temp支线元素.GetLine().ShortestVectorFrom(p2);
                    var plane = PlaneRevit.CreateByNormalAndOrigin(
                        masElem1.GetDirectionVector().CrossProduct(temp支线元素.GetDirectionVector()),
                        masElem1.Midpoint());
                    var dist1 = vec1.VectorProject(plane);
                    var dist2 = vec2.VectorProject(plane);
                    // Only exceptions whose message contains both filter substrings reach here;
                    // they are rethrown with a space message and the original as the inner
                    // exception, so trans is never committed.
                    throw new InvalidOperationException($"空间不足以生成正三通加弯头的T型连接", e);
                }

                trans.Commit();
            }

            return ret;
        }
    }
}
