using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using RevitCommon;
using Wintellect.PowerCollections;
using InvalidOperationException = System.InvalidOperationException;

namespace Connection
{
    /// <summary>
    /// 在两个管线相互平行的端部连接器之间插入活接头
    ///  注意：
    ///    1. 本程序不对轴线作任何延申
    ///    2. 两个连接器在构造时必须均未连接
    /// </summary>
    public sealed class UnionTwo : UnionBase
    {
        /// <param name="master">谁先被拉动的</param>
        /// <param name="slave">谁被拉到的</param>
        public UnionTwo(MEPCurve master, MEPCurve slave)
            : base(master, slave)
        {
            // Projects the slave's midpoint onto the master's unbounded axis; if that lands on the
            // master's midpoint, the pair gives no end-to-end offset to choose facing ends from.
            if (master.MiddlePoint().IsAlmostEqualTo(slave.MiddlePoint().UnboundProject(master.GetLine())))
            {
                throw new InvalidOperationException(@"两个管线的中点重合，无法推断要对接的方向");
            }

            // Only ids are kept, so Execute looks the curves up again in the document rather than
            // holding element references.
            MasterId = master.Id;
            SlaveId = slave.Id;

            // Connector directions are stored instead of connectors, so Execute can find the same
            // end connectors again on the re-fetched curves.
            Pair<Connector, Connector> sParallelConnPair = master.GetParallelConnectorPair(slave);
            MasterConnZ = sParallelConnPair.First.BasisZ();
            SlaveConnZ = sParallelConnPair.Second.BasisZ();

            Connector masterConn = master.GetConnectorByVector(MasterConnZ, ConnectorType.End);
            Connector slaveConn = slave.GetConnectorByVector(SlaveConnZ, ConnectorType.End);

            // Both chosen ends must be free at construction; a connected end makes this throw.
            masterConn.AssertNotConnected(@"masterConn");
            slaveConn.AssertNotConnected(@"slaveConn");
        }

        public override IEnumerable<Element> Execute()
        {
            List<Element> allCache = new List<Element>();

            MEPCurve master = null;
            MEPCurve slave = null;

            using (SubTransaction st = new SubTransaction(Doc))
            {
                st.Start();

                try
                {
                    // Re-resolves both curves by id inside the sub-transaction before any
                    // connector is looked up.
                    TryGetMepCurve(MasterId, ref master);

                    TryGetMepCurve(SlaveId, ref slave);

                    Connector masterConn = master.GetConnectorByVector(MasterConnZ, ConnectorType.End);
                    Connector slaveConn = slave.GetConnectorByVector(SlaveConnZ, ConnectorType.End);

                    // Passes the slave connector first and the master second.
                    FamilyInstance fitting = Doc.Create.NewUnionFitting(slaveConn, masterConn);
                    // Insulation is copied only when a usable fitting came back; otherwise nothing
                    // is added to the result.
                    if (fitting != null && fitting.IsValidObject)
                    {
                        // 将保温材料复制到附件中
                        fitting.CopyInsulationLining(slave, new Element[] {master, slave,},out var insulations);

                        // Only the copied insulation elements are collected; the fitting itself is
                        // not added to the returned list.
                        allCache.AddRange(insulations);
                    }
                }
                catch (Autodesk.Revit.Exceptions.InvalidOperationException invalidOperationException)
                    when (invalidOperationException.Message.ToLower().Contains(@"failed to insert"))
                {
                    // Both message-filtered Revit failures become FailedInsertMepFittingException;
                    // any other exception passes through unchanged, and the sub-transaction is
                    // left uncommitted.
                    throw new FailedInsertMepFittingException(invalidOperationException);
                }
                catch (Autodesk.Revit.Exceptions.InvalidOperationException invalidOperationException)
                    when (invalidOperationException.Message.ToLower().Contains(@"no routing prefer"))
                {
                    throw new FailedInsertMepFittingException(invalidOperationException);
                }

                st.Commit();
            }

            // The list is empty when no valid fitting was created.
            return allCache;
        }
    }
}
