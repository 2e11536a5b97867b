/*
 * Joins a branch to a main and picks the layout from the geometry. Perpendicular pairs go straight
 * to TapPerpendicular. Other pairs first try a TapTilt takeoff. If that throws
 * FailedInsertMepFittingException, its SubTransaction is rolled back and the method builds a short
 * piece copied from the branch instead; that piece is teed onto the main and joined back to the
 * branch with an ElbowObtuse. Each stage runs in its own SubTransaction inside one outer
 * SubTransaction, and the curves are looked up again by id before each stage because earlier edits
 * and rollbacks change the document.
 */
namespace Connection
{
    using System.Collections.Generic;
    using Autodesk.Revit.DB;
    using JetBrains.Annotations;
    using RevitCommon;

    /// <summary>T接头</summary>
    public sealed class TapTwo : TapTwoBase
    {
        /// <summary>初始化 <see cref="TapTwo"/> 类的一个新实例</summary>
        /// <param name="master">主管</param>
        /// <param name="slave">支管</param>
        public TapTwo([NotNull] MEPCurve master, [NotNull] MEPCurve slave) : base(master, slave) { }

        /// <inheritdoc/>
        public override IEnumerable<Element> Execute()
        {
            var elements = new List<Element>();
            MEPCurve master = null;
            MEPCurve slave = null;
            // Stays true until a layout succeeds; the short-piece path runs only when the tilt
            // attempt failed with an insertion error.
            var needTap = true;

            // 在最外面开启主事务
            using (var masTrans = new SubTransaction(this.Doc))
            {
                masTrans.Start();
                this.TryGetMepCurve(this.MasterId, ref master);
                this.TryGetMepCurve(this.SlaveId, ref slave);

                // 主管的方向向量
                var conSlavez = master.GetDirectionVector().Normalize();

                // 从管的方向向量
                var slaveConnZ = slave.GetDirectionVector().Normalize();

                // 主从管不垂直
                if (!master.IsCenterPerpendicularTo(slave))
                {
                    // 尝试斜接连接
                    using (var sub = new SubTransaction(this.Doc))
                    {
                        sub.Start();
                        this.TryGetMepCurve(this.MasterId, ref master);
                        this.TryGetMepCurve(this.SlaveId, ref slave);
                        try
                        {
                            var tilt = new TapTilt(master, slave);
                            var tapFitEles = tilt.Execute();

                            // 点验证连接到连接处的各点
                            ValidMepCurve(slave, slaveConnZ, null);

                            sub.Commit();
                            elements.AddRange(tapFitEles);
                            needTap = false;
                        }
                        catch (FailedInsertMepFittingException)
                        {
                            // Only insertion failures lead to the short-piece path. Any other
                            // exception leaves the method, and the outer SubTransaction is then
                            // never committed.
                            sub.RollBack();
                            elements.Clear();
                            needTap = true;
                        }
                    }

                    // 生成失败尝试使用90度管，将短管与斜接头连接
                    if (needTap)
                    {
                        // 开始事务
                        using (var sub = new SubTransaction(this.Doc))
                        {
                            sub.Start();

                            // 更新二者
                            this.TryGetMepCurve(this.MasterId, ref master);
                            this.TryGetMepCurve(this.SlaveId, ref slave);

                            // 获取主管朝向从管的横向移动方向
                            var move = master.IsRound() ? master.GetRoundSideVector(-this.SlaveConnZ) : master.GetSideVector(-this.SlaveConnZ);

                            double offsetSize;
                            double dy;
                            Connector conSla;
                            // Measurements are made on throwaway edits: the same SubTransaction is
                            // started and rolled back twice, so neither the trial fitting nor the
                            // copied branch remains in the document.
                            using (var tran = new SubTransaction(this.Doc))
                            {
                                tran.Start();

                                // 计算 dx
                                offsetSize = Test90TapSize(master, slave, move);

                                // Test90TapSize already rolls back its own work. This rollback
                                // discards anything else left in tran before it is started again
                                // for the elbow measurement.
                                tran.RollBack();

                                tran.Start();
                                // The rollback restored the document, so the curves are fetched
                                // again before the branch is copied.
                                this.TryGetMepCurve(this.MasterId, ref master);
                                this.TryGetMepCurve(this.SlaveId, ref slave);

                                // 从管连接处的连接件
                                conSla = slave.GetConnectorByVector(this.SlaveConnZ, ConnectorType.End);

                                // 复制从管
                                var copySla = slave.CopyMepCurve(conSla.Origin, conSla.Origin - (move * TEMP_LINE_LENGTH));

                                // 计算烟囱弯的宽度
                                dy = ConnectionBase.TestElbowSize(copySla, slave, move, this.SlaveConnZ, move);
                                // The temporary copy ran from the branch end connector, against
                                // move, for TEMP_LINE_LENGTH; rolling back removes it and keeps
                                // only the measured dy.
                                tran.RollBack();
                            }

                            this.TryGetMepCurve(this.MasterId, ref master);
                            this.TryGetMepCurve(this.SlaveId, ref slave);
                            // The connector is read again from the current branch after the
                            // rollbacks. The short piece is SHORT_LENGTH plus the takeoff size
                            // plus the elbow width. For example, offsetSize 0.4 and dy 0.7 give
                            // SHORT_LENGTH + 1.1 internal units, which leaves room for both
                            // fittings.
                            conSla = slave.GetConnectorByVector(this.SlaveConnZ, ConnectorType.End);

                            // 求得90度管
                            var shortCurve = ConnectionBase.CalcShortLine(master, slave, move, ConnectionBase.SHORT_LENGTH + offsetSize + dy);

                            // 以短线复制从管
                            var conMas = slave.CopyMepCurve(shortCurve);

                            // 与主管生成接头
                            var tee = new TapPerpendicular(master, conMas);
                            // The copied short piece is teed onto the main as a perpendicular tap
                            // before its other end is joined to the original branch.
                            var teeEles = tee.Execute();
                            elements.AddRange(teeEles);

                            // 与从管生成斜烟囱弯
                            var obtuse = new ElbowObtuse(slave, conMas, this.SlaveConnZ, move);
                            var obtuseEles = obtuse.Execute();
                            elements.AddRange(obtuseEles);

                            // The short piece is a new element made here, so it is returned
                            // together with the elements of both fittings.
                            elements.Add(conMas);
                            sub.Commit();
                            needTap = false;
                        }
                    }
                }
                else
                {
                    using (var sub = new SubTransaction(this.Doc))
                    {
                        sub.Start();

                        // 获得主从事务可能修改的元素
                        this.TryGetMepCurve(this.MasterId, ref master);
                        this.TryGetMepCurve(this.SlaveId, ref slave);

                        // 生成 Perpendicular T 接头
                        var perpendicular = new TapPerpendicular(master, slave);

                        // 执行垂直 T 并得到支持元素
                        var tapFitEles = perpendicular.Execute();

                        // 点验证连接到连接处的两点
                        ValidMepCurve(slave, slaveConnZ, null);

                        // Committed only after ValidMepCurve passes; if the check fails, it throws
                        // before this line is reached.
                        sub.Commit();

                        elements.AddRange(tapFitEles);
                        needTap = false;
                    }
                }

                // Reached only when the chosen path finished without an exception leaving it.
                masTrans.Commit();
            }

            return elements;
        }
    }
}
