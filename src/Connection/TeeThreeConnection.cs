/*
 * Joins two main ducts and a branch in one of two ways. When the branch line sits apart from the
 * first main's line, it first tries a climbing elbow layout; otherwise, or when that layout
 * changes any duct's direction, it uses a plain three-way tee. The constructor reads the three
 * curves by id and sets ClimbAngle and ClimbConnZ. Execute treats a zero ClimbConnZ as the signal
 * to skip the climb attempt. Each attempt runs in its own sub-transaction inside one outer
 * sub-transaction, so a failed climb is rolled back before the tee is tried.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Common;
using RevitCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using Wintellect.PowerCollections;

namespace Connection {
    /// <summary>
    ///     这个类型用来执行三管连接。
    /// </summary>
    public sealed class TeeThreeConnection : TeeThreeBase {
        /// <summary>
        ///     此属性用来存储当NextLevel为New，MasterPosture为Climb的时候，这个NewLevel的角度
        /// </summary>
        public double ClimbAngle { get; private set; }
        /// <summary>
        ///     此属性用来存储当NextLevel为New，MasterPosture为Climb的时候，这个NewLevel的向量
        /// </summary>
        public XYZ ClimbConnZ { get; private set; }

        /// <summary>
        ///     构造一个对象
        /// </summary>
        /// <param name="master1">第一个风管，作为干管</param>
        /// <param name="master2">第二个风管，作为干管</param>
        /// <param name="slave">支管</param>
        /// <param name="angle">当连接NewLevel风管时，风管倒角的角度</param>
        public TeeThreeConnection(MEPCurve master1, MEPCurve master2, MEPCurve slave, double angle = Math.PI / 2) : base(master1, master2, slave) {
            var master1Mep = default(MEPCurve);
            var master2Mep = default(MEPCurve);
            var slaveMep = default(MEPCurve);
            TryGetMepCurve(MasterId1, ref master1Mep);
            TryGetMepCurve(MasterId2, ref master2Mep);
            TryGetMepCurve(SlaveId, ref slaveMep);
            var mepCurveList = new List<MEPCurve> {
                master1Mep,
                master2Mep,
                slaveMep
            };
            // The requested angle is normalized by ToAcute2 first, and this normalized angle
            // drives ClimbConnZ in every branch below, even where ClimbAngle is fixed at 90
            // degrees.
            angle = angle.ToAcute2();
            // overlaped points of master1 and slave
            var overlapped = master1Mep.GetLine().GetOverlapedPoints(slaveMep.GetLine());
            // This is the gap between the two points GetOverlapedPoints returns for master1's and
            // the slave's lines. Only a gap above SHORT_LENGTH leads to a climb; otherwise both
            // climb values stay zero.
            var length = (overlapped.First - overlapped.Second).GetLength();
            if (length.GreaterThan(SHORT_LENGTH)) {
                // master1 and master2 are both perpendicular to slave
                if (master1Mep.IsCenterPerpendicularTo(slaveMep) && master2Mep.IsCenterPerpendicularTo(slaveMep)) {
                    if (mepCurveList.All(a => a.IsRound())) {
                        // 当全部是圆风管时，使用动态角度
                        ClimbAngle = angle;
                        // ClimbConnZ is the slave connector direction turned toward the gap vector
                        // (First minus Second) by the angle, then normalized.
                        ClimbConnZ = SlaveConnZ.RotateTo(overlapped.First - overlapped.Second, angle).Normalize();
                    } else {
                        // 当有非圆风管时，使用固定90度
                        ClimbAngle = Math.PI / 2;
                        ClimbConnZ = SlaveConnZ.RotateTo(overlapped.First - overlapped.Second, angle).Normalize();
                    }
                } else if (slaveMep.IsRound()) {
                    // slave是圆管
                    ClimbAngle = Math.PI / 2;
                    ClimbConnZ = SlaveConnZ.RotateTo(overlapped.First - overlapped.Second, angle).Normalize();
                } else {
                    // A non-round branch whose mains are not both perpendicular to it gets no
                    // climb, and the zero vector sends Execute straight to the plain tee.
                    ClimbAngle = 0;
                    ClimbConnZ = XYZ.Zero;
                }
            } else {
                ClimbAngle = 0;
                ClimbConnZ = XYZ.Zero;
            }
        }

        /// <summary>
        ///     使用此方法来执行某一次的风管连接
        /// </summary>
        public override IEnumerable<Element> Execute() {
            var innerTransaction = new SubTransaction(Doc);
            try {
                innerTransaction.Start();
                var resultList = new List<Element>();
                var master1Mep = default(MEPCurve);
                var master2Mep = default(MEPCurve);
                var slaveMep = default(MEPCurve);
                TryGetMepCurve(MasterId1, ref master1Mep);
                TryGetMepCurve(MasterId2, ref master2Mep);
                TryGetMepCurve(SlaveId, ref slaveMep);
                // These directions are captured before any edit so ValidMepCurve can later detect
                // a duct whose direction the climb fittings changed.
                var direction1 = master1Mep.GetDirectionVector().Normalize();
                var direction2 = master2Mep.GetDirectionVector().Normalize();
                var direction3 = slaveMep.GetDirectionVector().Normalize();
                var invalidMepCurve = true;
                if (ClimbConnZ.IsZeroLength()) {
                    invalidMepCurve = true;
                } else {
                    // The climb attempt gets its own sub-transaction so a ValidMepCurveException
                    // rolls back only these edits and leaves the outer one open for the fallback.
                    using (var transaction = new SubTransaction(Doc)) {
                        transaction.Start();
                        try {
                            TryGetMepCurve(MasterId1, ref master1Mep);
                            TryGetMepCurve(MasterId2, ref master2Mep);
                            TryGetMepCurve(SlaveId, ref slaveMep);
                            var teeThreeClimberElbow = new TeeThreeClimbElbow(master1Mep, master2Mep, slaveMep, ClimbAngle);
                            var climbElbows = teeThreeClimberElbow.Execute();
                            Doc.Regenerate();
                            // Each curve is compared with its direction captured earlier, and
                            // failures are handled as ValidMepCurveException by the catch below.
                            // Any other exception type escapes through the outer finally without a
                            // commit.
                            ValidMepCurve(master1Mep, direction1);
                            ValidMepCurve(master2Mep, direction2);
                            ValidMepCurve(slaveMep, direction3);
                            transaction.Commit();
                            resultList.AddRange(climbElbows);
                            invalidMepCurve = false;
                        } catch (ValidMepCurveException) {
                            resultList.Clear();
                            invalidMepCurve = true;
                            transaction.RollBack();
                        }
                    }
                }
                // This runs when there was no climb vector or the climb edits were rolled back,
                // and the plain TeeThree fittings then fill the cleared result list.
                if (invalidMepCurve) {
                    using (var transaction = new SubTransaction(Doc)) {
                        transaction.Start();
                        TryGetMepCurve(MasterId1, ref master1Mep);
                        TryGetMepCurve(MasterId2, ref master2Mep);
                        TryGetMepCurve(SlaveId, ref slaveMep);
                        var teeThree = new TeeThree(master1Mep, master2Mep, slaveMep);
                        var tees = teeThree.Execute();
                        Doc.Regenerate();
                        transaction.Commit();
                        resultList.AddRange(tees);
                        invalidMepCurve = false;
                    }
                }
                innerTransaction.Commit();
                return resultList;
            } finally {
                // Disposal runs on every exit, so when an exception is thrown the outer
                // sub-transaction is disposed without its Commit.
                innerTransaction?.Dispose();
            }
        }
    }
}
