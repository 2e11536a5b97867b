/*
 * Chooses between a climbing connection and a plain tap for a main and a branch. The constructor
 * repeats the climb geometry of TapTwoClimbElbow, but instead of throwing it marks unsupported
 * pairs with climAngle 0 and a zero ClimbConnZ. Execute tries TapTwoClimbElbow when ClimbConnZ is
 * non-zero and rolls that attempt back on ValidMepCurveException. It runs TapTwo when no climb was
 * possible or the climb failed, and TapTwo in turn picks a perpendicular, tilted or short-piece
 * layout. All attempts sit in nested SubTransactions under one outer SubTransaction.
 */
namespace Connection
{
    using System.Collections.Generic;
    using Autodesk.Revit.DB;
    using Common;
    using JetBrains.Annotations;
    using RevitCommon;

    /// <summary>TapTwoDiffentPlaneConnection 带有贯通的斜接头</summary>
    public sealed class TapTwoConnection : TapTwoBase
    {
        /// <summary>
        /// 贯通角度
        /// </summary>
        readonly double climAngle;

        /// <summary>
        /// 贯通后支管的连接处朝向
        /// </summary>
        readonly XYZ climConnZ;

        /// <summary>
        /// 初始化 <see cref="TapTwoConnection"/> 类的一个新实例
        /// </summary>
        /// <param name="master"></param>
        /// <param name="slave"></param>
        /// <param name="angle"> 小于两管的夹角度数 </param>
        public TapTwoConnection([NotNull] MEPCurve master, [NotNull] MEPCurve slave, double angle = System.Math.PI / 2)
            : base(master, slave)
        {
            angle = angle.ToAcute2();
            #region 计算夹角度数

            MEPCurve master2 = null;
            MEPCurve slave2 = null;
            this.TryGetMepCurve(this.MasterId, ref master2);
            this.TryGetMepCurve(this.SlaveId, ref slave2);

            // 求得最近的距离，并求得夹角度数
            // 受影响的变量为：
            // climConAngle         抬高后的Z轴
            var line = master2.GetLine().GetOverlapedPoints(slave2.GetLine());
            // vect runs between the closest points of the two centrelines; its length decides
            // whether a climb is tried at all.
            var vect = line.First - line.Second;

            #endregion

            if (vect.GetLength().GreaterThan(0.0025602645572916664, 1e-09))
            {
                // 主从管垂直时，按规则的抬高
                if (master2.IsCenterPerpendicularTo(slave2))
                {
                    if (master2.IsRound() && slave2.IsRound())
                    {
                        this.climAngle = angle;
                        // ClimbAngle returns climAngle, so the field is set before the rotation
                        // reads it. Round perpendicular pairs keep the requested angle; every
                        // other supported case uses π/2.
                        this.climConnZ = this.SlaveConnZ.RotateTo(vect, this.ClimbAngle);
                    }
                    else
                    {
                        // 非圆管时，只能垂直
                        this.climAngle = System.Math.PI / 2;
                        this.climConnZ = this.SlaveConnZ.RotateTo(vect, this.ClimbAngle);
                    }
                }
                else
                {
                    // 从管是圆管时
                    if (slave2.IsRound())
                    {
                        this.climAngle = System.Math.PI / 2d;

                        // 得到旋转后的支管的连接处 Z 轴
                        this.climConnZ = this.SlaveConnZ.RotateTo(vect, this.ClimbAngle);
                    }
                    else
                    {
                        // A zero vector marks the pair as unable to climb. Execute tests it with
                        // IsZeroLength and goes straight to TapTwo.
                        this.climAngle = 0d;
                        this.climConnZ = XYZ.Zero;
                    }
                }
            }
            else
            {
                // Centrelines that are too close also get the zero marker rather than an
                // exception, unlike TapTwoClimbElbow, which throws in the same case.
                this.climAngle = 0d;
                this.climConnZ = XYZ.Zero;
            }
        }

        /// <summary>
        /// 垂直迁移角度
        /// </summary>
        public double ClimbAngle => this.climAngle;

        /// <summary>
        /// 垂直迁移支管连接处的朝向
        /// </summary>
        public XYZ ClimbConnZ => this.climConnZ;

        /// <inheritdoc/>
        public override IEnumerable<Element> Execute()
        {
            var elements = new List<Element>();
            MEPCurve master = null;
            MEPCurve slave = null;

            using (var subTrans = new SubTransaction(this.Doc))
            {
                subTrans.Start();
                this.TryGetMepCurve(this.MasterId, ref master);
                this.TryGetMepCurve(this.SlaveId, ref slave);

                // 获得从管连接处的向量
                var mastTan = master.GetDirectionVector().Normalize();
                // The branch direction is captured before any fitting, so ValidMepCurve can
                // compare the final branch with it.
                var slaveConnZ = slave.GetDirectionVector().Normalize();

                var needClimb = true;
                if (!this.ClimbConnZ.IsZeroLength())
                {
                    // 尝试进行 TapTwoClimb
                    using (var sub = new SubTransaction(this.Doc))
                    {
                        sub.Start();
                        this.TryGetMepCurve(this.MasterId, ref master);
                        this.TryGetMepCurve(this.SlaveId, ref slave);
                        try
                        {
                            // The angle is passed on, so TapTwoClimbElbow recomputes ClimbConnZ
                            // from the same geometry and runs its own assertions here.
                            var climbtap = new TapTwoClimbElbow(master, slave, this.ClimbAngle);
                            var climbtapFitSupportElements = climbtap.Execute();
                            ValidMepCurve(slave, slaveConnZ, null);
                            sub.Commit();
                            elements.AddRange(climbtapFitSupportElements);
                            needClimb = false;
                        }
                        catch (ValidMepCurveException)
                        {
                            // Rolling back removes any short piece and fittings the failed climb
                            // created before TapTwo runs. Any exception other than
                            // ValidMepCurveException, including FailedInsertMepFittingException
                            // from the climb, leaves this method without committing subTrans.
                            sub.RollBack();
                            elements.Clear();
                            needClimb = true;
                        }
                    }
                }

                // 直接进行 TapTwo
                if (needClimb)
                {
                    using (var sub = new SubTransaction(this.Doc))
                    {
                        sub.Start();
                        this.TryGetMepCurve(this.MasterId, ref master);
                        this.TryGetMepCurve(this.SlaveId, ref slave);

                        // TapTwo decides for itself between a perpendicular tap, a tilted takeoff
                        // and the short-piece fallback.
                        var tap = new TapTwo(master, slave);
                        var tapFitEles = tap.Execute();
                        sub.Commit();
                        elements.AddRange(tapFitEles);
                        needClimb = false;
                    }
                }

                // Reached only when no exception left the chosen path.
                subTrans.Commit();
            }

            return elements;
        }
    }
}
