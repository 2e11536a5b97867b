/*
 * Joins two mains and a branch whose centerline is offset from the mains'. It uses an elbow from
 * the branch into a short climbing segment, then a perpendicular tee on the mains. The constructor
 * measures the offset between the first main's and the branch's centerlines, requires it to exceed
 * SHORT_LENGTH, and stores the climb direction and angle. Execute builds the short segment from
 * the point where the branch plane meets the main axis back to the branch line. It runs
 * ElbowObtuse and then TeeThreePerpendicular, checking the segment after each, and returns their
 * elements plus the segment.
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
    public sealed class TeeThreeClimbElbow : TeeThreeBase
    {
        public TeeThreeClimbElbow(MEPCurve master1, MEPCurve master2, MEPCurve slave, double angle = Math.PI / 2.0) : base(master1, master2,
            slave)
        {
            // 获取第一条次级管线并检查其与第二干管的距离，设定距离判断贯通的条件
            TryGetMepCurve(MasterId1, out MEPCurve masElem1);
            TryGetMepCurve(MasterId2, out MEPCurve masElem2);
            TryGetMepCurve(SlaveId, out MEPCurve slaElem);

            var masters = new List<MEPCurve> { masElem1, masElem2, slaElem };

            var msOverlapped = masElem1.GetLine().GetOverlappedPoints(slaElem.GetLine(), 0.0001745329251994328);
            // The offset vector is the difference of the pair of points found between the first
            // main's and the branch's centerlines; an offset of SHORT_LENGTH or less is rejected.
            var vecMsToSa = msOverlapped.First - msOverlapped.Second;
            if (!vecMsToSa.GetLength().GreaterThan(SHORT_LENGTH))
            {
                throw new InvalidOperationException("主管与从管的中心线太靠近，无法生成贯通连接");
            }

            angle = angle.ToAcute2(); // 转为锐角，否则若直通长度太短，在翻转反向时会伸长

            if (masElem1.IsCenterPerpendicularTo(slaElem) && masElem2.IsCenterPerpendicularTo(slaElem))
            {
                // The requested angle is used only when both mains are centerline-perpendicular to
                // the branch and all three curves are round; ClimbConnZ is then SlaveConnZ turned
                // toward the offset by that angle.
                if (masters.All(x => x.IsRound()))
                {
                    ClimbAngle = angle;
                    ClimbConnZ = SlaveConnZ.RotateTo(vecMsToSa, ClimbAngle).Normalize();
                    return;
                }

                // Perpendicular but not all round: the climb runs straight along the offset at
                // 90°.
                ClimbAngle = Math.PI / 2.0;
                ClimbConnZ = vecMsToSa.Normalize();
                return;
            }
            else if (slaElem.IsRound())
            {
                // Non-perpendicular mains are allowed only with a round branch, and they also
                // climb at 90° along the offset.
                ClimbAngle = Math.PI / 2.0;
                ClimbConnZ = vecMsToSa.Normalize();
                return;
            }
            else
            {
                throw new NotSupportedException("T型贯通连接的主从管不垂直时，从管必须为圆管");
            }
        }

        public double ClimbAngle { get; private set; }
        public XYZ ClimbConnZ { get; private set; }

        public override IEnumerable<Element> Execute()
        {
            var ret = new List<Element>();

            using (var trans = new SubTransaction(Doc))
            {
                trans.Start();

                TryGetMepCurve(MasterId1, out MEPCurve masElem1);
                TryGetMepCurve(MasterId2, out MEPCurve masElem2);
                TryGetMepCurve(SlaveId, out MEPCurve slaElem);

                var dir1 = masElem1.GetDirectionVector().Normalize();
                var dir2 = masElem2.GetDirectionVector().Normalize();
                var dirS = slaElem.GetDirectionVector().Normalize();

                // The plane's normal is SlaveConnZ × ClimbConnZ, so the plane contains both
                // directions and passes through the branch midpoint.
                var slaPlane = PlaneRevit.CreateByNormalAndOrigin(SlaveConnZ.CrossProduct(ClimbConnZ),
                    slaElem.Midpoint());

                // Crossing that plane with the unbounded first-main axis gives the tee end of the
                // short segment; a line from there along ClimbConnZ meets the branch centerline at
                // the elbow end.
                var msIntersection = slaPlane.Intersect(masElem1.GetLine().GetUnbound(), Constants.AngleTolerance);
                var anotherPoint = Line.CreateUnbound(msIntersection, ClimbConnZ)
                    .GetOverlappedPoints(slaElem.GetLine(), 0.0001745329251994328).First;
                var tempShortLine = MepCurveExt.CopyMepCurve(slaElem, msIntersection, anotherPoint);

                var dirSShort = tempShortLine.GetDirectionVector().Normalize();

                // The elbow joins the branch, facing SlaveConnZ, to the short segment, facing
                // -ClimbConnZ.
                var elbow = new ElbowObtuse(slaElem, tempShortLine, SlaveConnZ, -ClimbConnZ);
                var retElbow = elbow.Execute();


                // The segment is checked against the direction recorded before any connection,
                // once after the elbow and again after the tee.
                ValidMepCurve(tempShortLine, dirSShort);
                ret.AddRange(retElbow);
                var tee = new TeeThreePerpendicular(masElem1, masElem2, tempShortLine);
                var retTee = tee.Execute();

                ValidMepCurve(tempShortLine, dirSShort);
                ret.AddRange(retTee);
                ret.Add(tempShortLine);

                trans.Commit();
            }

            return ret;
        }
    }
}
