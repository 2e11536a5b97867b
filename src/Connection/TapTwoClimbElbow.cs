/*
 * Joins a branch to a main whose centrelines do not meet, by climbing. A short piece copied from
 * the branch runs between the closest point of the two centrelines and the point where a line
 * along ClimbConnZ meets the branch. That piece is teed onto the main with TapPerpendicular and
 * joined back to the branch with ElbowObtuse. The constructor measures the gap between the
 * centrelines; from the gap, the pipe shapes and whether the pipes are perpendicular, it fixes
 * climbAngle and the rotated direction ClimbConnZ. Pairs it cannot handle throw
 * NotSupportedException. Execute builds the pieces inside one SubTransaction and validates the
 * curves after each fitting.
 */
namespace Connection
{
    using System;
    using System.Collections.Generic;
    using Autodesk.Revit.DB;
    using Common;
    using JetBrains.Annotations;
    using RevitCommon;

    /// <summary>贯通接头：贯通垂直流向的主管到支管</summary>
    public sealed class TapTwoClimbElbow : TapTwoBase
    {
        /// <summary>
        /// The climb angle.
        /// </summary>
        readonly double climbAngle;

        /// <summary>
        /// The climb connection z.
        /// </summary>
        readonly XYZ climConAngle;

        /// <summary>
        /// Initializes a new instance of the <see cref="TapTwoClimbElbow"/> class.
        /// </summary>
        /// <param name="master">
        /// The master.
        /// </param>
        /// <param name="slave">
        /// The slave.
        /// </param>
        /// <param name="angle"> 小于两管的夹角度数 </param>
        /// <exception cref="NotSupportedException">
        /// </exception>
        public TapTwoClimbElbow(
            [NotNull] MEPCurve master,
            [NotNull] MEPCurve slave,
            double angle = System.Math.PI / 2d)
            : base(master, slave)
        {
            // 保持连接类型一致
            master.AssertOrthogonal(slave);
            angle = angle.ToAcute2();
            #region 计算上下抬高夹角的度数

            MEPCurve master2 = null;
            MEPCurve slave2 = null;
            this.TryGetMepCurve(this.MasterId, ref master2);
            this.TryGetMepCurve(this.SlaveId, ref slave2);

            // 求得最近的距离，并求得夹角度数
            // 受影响的变量为：
            // climConAngle         抬高后的Z轴
            var line = master2.GetLine().GetOverlapedPoints(slave2.GetLine());
            // vect joins the closest points of the two centrelines. Its length is the gap, and
            // SlaveConnZ is rotated against it to get the climb direction.
            var vect = line.First - line.Second;

            #endregion

            // A gap at or below this fixed threshold, compared with a 1e-09 tolerance, is
            // rejected, because the centrelines are too close to climb between.
            if (vect.GetLength().GreaterThan(0.0025602645572916664, 1e-09))
            {
                // 主从管垂直时，按规则的抬高
                if (master2.IsCenterPerpendicularTo(slave2))
                {
                    // Only perpendicular pairs where both curves are round keep the requested
                    // angle. A non-round curve on either side forces π/2.
                    if (master2.IsRound() && slave2.IsRound())
                    {
                        this.climbAngle = angle;
                        // ClimbAngle reads climbAngle, so the field must be assigned before this
                        // rotation uses it; the same order is kept in every branch below.
                        this.climConAngle = this.SlaveConnZ.RotateTo(vect, this.ClimbAngle);
                    }
                    else
                    {
                        // 非圆管时，只能垂直
                        this.climbAngle = System.Math.PI / 2;
                        this.climConAngle = this.SlaveConnZ.RotateTo(vect, this.ClimbAngle);
                    }
                }
                else
                {
                    // 从管是圆管时
                    if (slave2.IsRound())
                    {
                        this.climbAngle = System.Math.PI / 2d;

                        // 得到旋转后的支管的连接处 Z 轴
                        this.climConAngle = this.SlaveConnZ.RotateTo(vect, this.ClimbAngle);
                    }
                    else { throw new NotSupportedException("主从管不垂直且从管不是圆管，不能生成接头贯通连接"); }
                }
            }
            else { throw new NotSupportedException("主从管中心线太过接近，不能生成接头贯通连接"); }
        }

        /// <summary>
        /// 垂直迁移角度
        /// </summary>
        public double ClimbAngle => this.climbAngle;

        /// <summary>
        /// 垂直迁移支管连接处的朝向
        /// </summary>
        public XYZ ClimbConnZ => this.climConAngle;

        /// <inheritdoc/>
        public override IEnumerable<Element> Execute()
        {
            var elements = new List<Element>();
            MEPCurve master = null;
            MEPCurve slave = null;
            MEPCurve climbMepCruve = null;

            using (var subTrans = new SubTransaction(this.Doc))
            {
                subTrans.Start();

                try
                {
                    this.TryGetMepCurve(this.MasterId, ref master);
                    this.TryGetMepCurve(this.SlaveId, ref slave);

                    // 获得主管与从管的方向
                    var mastTan = master.GetDirectionVector().Normalize();
                    var slaveTan = slave.GetDirectionVector().Normalize();

                    // 获得抬升平面
                    var climPlane = PlaneRevit.CreateByNormalAndOrigin(
                        this.SlaveConnZ.CrossProduct(this.ClimbConnZ),
                        slave.MiddlePoint());

                    // 从支管算起需要垂直碰撞到主管的点
                    var conSlaveMas = master.GetLine().GetOverlapedPoints(slave.GetLine()).First;

                    // 求得从管必须碰撞到主管的点
                    var conSlaveMasHit = Line.CreateUnbound(conSlaveMas, this.ClimbConnZ).UnboundIntersect(slave.GetLine());

                    // 移动得到垂直主管的短管
                    climbMepCruve = slave.CopyMepCurve(conSlaveMas, conSlaveMasHit);

                    // 将短管与主管连接，并自检
                    var climbMepTan = climbMepCruve.GetDirectionVector().Normalize();
                    {
                        // The tee is placed on the short piece first. ValidMepCurve then checks
                        // the piece against climbMepTan, which was taken before any fitting
                        // existed.
                        var tee = new TapPerpendicular(master, climbMepCruve);
                        var teeEles = tee.Execute();
                        ValidMepCurve(climbMepCruve, climbMepTan, null);
                        elements.AddRange(teeEles);
                    }

                    // 链接回从管并自检
                    {
                        // After the elbow, both the short piece and the original branch are
                        // validated, because the elbow joins the two of them.
                        var ele = new ElbowObtuse(slave, climbMepCruve, this.SlaveConnZ, -ClimbConnZ);
                        var eleEles = ele.Execute();
                        ValidMepCurve(climbMepCruve, climbMepTan, null);
                        ValidMepCurve(slave, slaveTan, null);
                        elements.AddRange(eleEles);
                    }

                    // 将垂直元素添加
                    elements.Add(climbMepCruve);
                    subTrans.Commit();
                }
                catch (Autodesk.Revit.Exceptions.InvalidOperationException e)
                    when (e.Message.ToLower().Contains("failed to insert"))
                {
                    // Insertion failures are wrapped as FailedInsertMepFittingException.
                    // TapTwoConnection falls back only on ValidMepCurveException, so this type
                    // passes through it.
                    throw new FailedInsertMepFittingException(e);
                }
                catch
                {
                    throw;
                }
            }

            return elements;
        }
    }
}
