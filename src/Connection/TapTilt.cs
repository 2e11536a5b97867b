/*
 * Connects a branch MEPCurve to a main at an angle that is not a right angle, by placing a takeoff
 * fitting directly on the main. The constructor rejects perpendicular pairs. Execute works inside
 * one SubTransaction: it looks both curves up again by id, places the takeoff at the branch end
 * connector facing SlaveConnZ, checks the branch, and copies insulation and lining onto the
 * fitting. Revit insertion failures are rethrown as FailedInsertMepFittingException, which TapTwo
 * catches so it can switch to a 90-degree tap.
 */
namespace Connection
{
    using System;
    using System.Collections.Generic;
    using Autodesk.Revit.DB;
    using JetBrains.Annotations;
    using RevitCommon;

    /// <summary>斜接头</summary>
    public sealed class TapTilt : TapTwoBase
    {
        /// <summary>初始化新的 斜接头 实例</summary>
        /// <param name="master">主管</param>
        /// <param name="slave">支管</param>
        /// <exception cref="System.NotSupportedException"></exception>
        public TapTilt([NotNull] MEPCurve master, [NotNull] MEPCurve slave)
            : base(master, slave)
        {
            // 验证中心垂直
            if (master.IsCenterPerpendicularTo(slave)) { throw new NotSupportedException("斜接头连接的干管与支管不可以垂直"); }
        }

        /// <inheritdoc/>
        public override IEnumerable<Element> Execute()
        {
            var elements = new List<Element>();
            MEPCurve master = null;
            MEPCurve slave = null;

            using (var subTrans = new SubTransaction(this.Doc))
            {
                subTrans.Start();
                try
                {
                    this.TryGetMepCurve(this.MasterId, ref master);
                    this.TryGetMepCurve(this.SlaveId, ref slave);

                    // 获得从管的方向向量
                    var slaveTan = slave.GetDirectionVector();
                    var conSla = slave.GetConnectorByVector(this.SlaveConnZ, ConnectorType.End);

                    // 生成斜接头
                    var tee = this.Doc.Create.NewTakeoffFitting(conSla, master);

                    // 接头强行连接会使从管生成一个采用默认弯头进行连接的临时段，此时最后的验证会报错。故在验证处检查对应的点
                    ValidMepCurve(slave, slaveTan, nameof(TapTilt));

                    if (tee != null && tee.IsValidObject)
                    {
                        // Only the lining and insulation elements created here go into the result;
                        // the takeoff itself is not added to the list.
                        tee.CopyInsulationLining(slave, new Element[] { master, slave }, out var newLinings);

                        elements.AddRange(newLinings);
                    }

                    subTrans.Commit();
                }
                catch (Autodesk.Revit.Exceptions.InvalidOperationException e) when (e.Message.ToLower().Contains("failed to insert"))
                {
                    // Both message filters produce the same wrapper type, so callers can tell an
                    // insertion failure from other errors and try another layout. The text is
                    // lowercased first, so the match ignores case.
                    throw new FailedInsertMepFittingException(e);
                }
                catch (Autodesk.Revit.Exceptions.InvalidOperationException e) when (e.Message.ToLower().Contains("no routing prefer"))
                {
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
