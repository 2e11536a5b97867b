/*
 * Decides, when constructed, whether a three-curve tee should climb, and stores the climb angle
 * and rotation axis; Execute then builds the connection inside a Revit subtransaction. A non-zero
 * ClimbConnZ sends Execute first through TeeThreeClimbElbow, whose output curves are checked
 * against their original directions. A zero ClimbConnZ, or a MepCurveException from that attempt,
 * sends it to TeeThreePerpendicularTilt instead. Both steps reload the three curves from the
 * stored ids, and SubTransaction needs an open Revit transaction around Execute.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using System.Runtime.CompilerServices;
using Common;
using RevitCommon;

namespace MepConnection
{
    /// <summary>
    ///     正三通连接管理类
    /// </summary>
    public sealed class TeeThreeConnection : TeeThreeBase
    {
        private double climbAngle;
        /// <summary>
        /// A zero vector here means no climb, and Execute tests its length to choose between the
        /// climb tee and the plain tee.
        /// </summary>
        private XYZ climbConnZ;

        /// <summary>
        ///     三通支管相对于连接垂直平面的爬坡角度(用正角度表示)，逆时针为正，顺时针为负，值：弧度
        /// </summary>
        public double ClimbAngle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => climbAngle;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => this.climbAngle = value;
        }

        /// <summary>
        ///     支管绕连接平面爬坡的旋转轴
        /// </summary>
        public XYZ ClimbConnZ
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => climbConnZ;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => this.climbConnZ = value;
        }

        /// <summary>
        /// The climb is computed only when the offset between the first master and the slave lines
        /// exceeds SHORT_LENGTH; otherwise both values stay zero. The default angle is
        /// Constants.RightAngle, and ToAcute2 is applied to whatever angle is passed before it is
        /// used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TeeThreeConnection(MEPCurve master1, MEPCurve master2, MEPCurve slave,
            double angle = Constants.RightAngle) : base(master1, master2, slave)
        {
            MEPCurve curve1 = null;
            MEPCurve curve2 = null;
            MEPCurve curve3 = null;
            TryGetMepCurve(this.MasterId1, out curve1);
            TryGetMepCurve(this.MasterId2, out curve2);
            TryGetMepCurve(this.SlaveId, out curve3);
            var cs = new List<MEPCurve>() {curve1, curve2, curve3};
            angle = angle.ToAcute2();
            // pair.First - pair.Second is the offset vector between the two returned points. Its
            // length decides whether there is a climb, and it is the vector that the slave
            // connector direction is rotated toward.
            var pair = curve1.GetLine().GetOverlappedPoints(curve3.GetLine(), 0.0001745329251994328);
            double len = (pair.First - pair.Second).GetLength();
            if (len.GreaterThan(ConnectionBase.SHORT_LENGTH))
            {
                // With both masters perpendicular to the slave, the requested angle is kept only
                // when all three curves are round. Any non-round curve fixes ClimbAngle at a right
                // angle, while the axis is still rotated by the requested angle.
                if (curve1.IsCenterPerpendicularTo(curve3) && curve2.IsCenterPerpendicularTo(curve3))
                {
                    if (cs.All(a => a.IsRound()))
                    {
                        this.ClimbAngle = angle;
                        this.ClimbConnZ = this.SlaveConnZ.RotateTo(pair.First - pair.Second, angle).Normalize();
                    }
                    else
                    {
                        this.ClimbAngle = Constants.RightAngle;
                        this.ClimbConnZ = this.SlaveConnZ.RotateTo(pair.First - pair.Second, angle).Normalize();
                    }
                }
                else
                {
                    // The masters are not both perpendicular to the slave here: a round slave
                    // climbs at a right angle, and any other slave gets no climb.
                    if (curve3.IsRound())
                    {
                        this.ClimbAngle = Constants.RightAngle;
                        this.ClimbConnZ = this.SlaveConnZ.RotateTo(pair.First - pair.Second, angle).Normalize();
                    }
                    else
                    {
                        this.ClimbAngle = 0;
                        this.ClimbConnZ = XYZ.Zero;
                    }
                }
            }
            else
            {
                this.ClimbAngle = 0;
                this.ClimbConnZ = XYZ.Zero;
            }
        }

        /// <summary>
        /// Returns the elements from whichever strategy succeeds. The result is cleared when the
        /// climb attempt fails, so only the fallback's elements are returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<Element> Execute()
        {
            List<Element> result = new List<Element>();
            MEPCurve curve1 = null;
            MEPCurve curve2 = null;
            MEPCurve curve3 = null;
            using (var sub = new SubTransaction(this.Doc))
            {
                sub.Start();
                this.TryGetMepCurve(this.MasterId1, out curve1);
                this.TryGetMepCurve(this.MasterId2, out curve2);
                this.TryGetMepCurve(this.SlaveId, out curve3);

                // Directions are captured before any change so that the curves can be checked
                // against them after the climb fitting is placed.
                var line1Dur = curve1.GetDirectionVector().Normalize();
                var line2Dur = curve2.GetDirectionVector().Normalize();
                var line3Dur = curve3.GetDirectionVector().Normalize();
                bool isFitting = true;

                //爬坡正三通
                if (!this.ClimbConnZ.IsZeroLength())
                {
                    isFitting = true;
                    // The nested subtransaction lets a failed climb be rolled back without
                    // discarding the outer one, so the fallback starts from the original curves.
                    using (var subSub = new SubTransaction(this.Doc))
                    {
                        subSub.Start();

                        try
                        {
                            this.TryGetMepCurve(this.MasterId1, out curve1);
                            this.TryGetMepCurve(this.MasterId2, out curve2);
                            this.TryGetMepCurve(this.SlaveId, out curve3);
                            var teeThreeClimbElbow = new TeeThreeClimbElbow(curve1, curve2, curve3, this.ClimbAngle);
                            var list = teeThreeClimbElbow.Execute();
                            Doc.Regenerate();

                            // When exactly one tap is among the created elements, all three curves
                            // are checked against their original directions. Otherwise, when an
                            // elbow was created, the slave is always checked, and the masters are
                            // checked only when IsMepCurveValid gives the same answer for both;
                            // for example, true for one and false for the other leaves both
                            // unchecked.
                            if (list.Count(e => e is FamilyInstance ff && ff.IsMepTap()) == 1)
                            {
                                ConnectionBase.ValidMepCurve(curve1, line1Dur);
                                ConnectionBase.ValidMepCurve(curve2, line2Dur);
                                ConnectionBase.ValidMepCurve(curve3, line3Dur);
                            }
                            else if (list.Any(e => e is FamilyInstance ff && ff.IsMepElbow()))
                            {
                                ConnectionBase.ValidMepCurve(curve3, line3Dur);
                                bool is1 = ConnectionBase.IsMepCurveValid(curve1, line1Dur);
                                bool is2 = ConnectionBase.IsMepCurveValid(curve2, line2Dur);
                                if (is1 == is2)
                                {
                                    ConnectionBase.ValidMepCurve(curve1, line1Dur);
                                    ConnectionBase.ValidMepCurve(curve2, line2Dur);
                                }
                            }

                            subSub.Commit();
                            result.AddRange(list);
                            isFitting = false;
                        }
                        catch (MepCurveException)
                        {
                            // A MepCurveException from anywhere in the attempt discards its
                            // elements and rolls the attempt back, and isFitting then sends
                            // control to the plain tee.
                            result.Clear();
                            isFitting = true;
                            subSub.RollBack();
                        }
                    }
                }
                else
                {
                    isFitting = true;
                }

                //执行一般正三通或者执行爬坡正三通失败
                if (isFitting)
                {
                    // Runs when there is no climb or the climb failed. Exceptions raised here are
                    // not caught and leave this method.
                    using (var subSub = new SubTransaction(this.Doc))
                    {
                        subSub.Start();
                        this.TryGetMepCurve(this.MasterId1, out curve1);
                        this.TryGetMepCurve(this.MasterId2, out curve2);
                        this.TryGetMepCurve(this.SlaveId, out curve3);
                        var teeThreePerpendicularTilt = new TeeThreePerpendicularTilt(curve1, curve2, curve3);
                        var list = teeThreePerpendicularTilt.Execute();
                        Doc.Regenerate();
                        subSub.Commit();
                        result.AddRange(list);
                        isFitting = false;
                    }
                }

                sub.Commit();
            }

            return result;
        }
    }
}
