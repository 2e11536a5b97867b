/*
 * Merges two MEP curves into one by lengthening the master over the slave. The constructor rejects
 * overlapping curves, records in MasterExtendVec the vector from the master end nearest the slave
 * to the slave's far end, and rejects the merge if the master's connector on that side is already
 * connected. Execute needs that vector. Inside a sub-transaction it extends the master, restores
 * its self rotation, moves the slave's curve connectors onto the master, and rebuilds a transition
 * fitting where the slave's far end was connected. It then deletes the slave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RevitCommon;

namespace Connection
{
    public sealed class CombineTwo : UnionBase
    {
        #region param area
        /// <summary>
        /// Set once in the constructor; Execute uses it both to extend the master and to pick the
        /// connectors on the merged side.
        /// </summary>
        private Autodesk.Revit.DB.XYZ _extendVec;
        #endregion

        #region propertise
        public Autodesk.Revit.DB.XYZ MasterExtendVec
        {
            get { return _extendVec; }
            private set { _extendVec = value; }
        }
        #endregion

        #region constuctors
        /// <summary>
        /// 两个管线合并，elem1为主管，合并后elem2被删除
        /// 关于管线为什么返回空值，有坑，不要修改
        /// </summary>
        /// <param name="elem1"></param>
        /// <param name="elem2"></param>
        public CombineTwo(Autodesk.Revit.DB.MEPCurve elem1, Autodesk.Revit.DB.MEPCurve elem2) : base(elem1, elem2)
        {
            Autodesk.Revit.DB.MEPCurve master = null;
            Autodesk.Revit.DB.MEPCurve slave = null;
            TryGetMepCurve(MasterId, out master);
            TryGetMepCurve(SlaveId, out slave);

            // Overlapping curves are refused before any vector is computed.
            if (master.GetLine().IsOver(slave.GetLine(), true))
            {
                throw new InvalidOperationException("不能合并交叠的管线");
            }

            // Worked example: master (0,0,0)-(10,0,0), slave (12,0,0)-(20,0,0); the master
            // midpoint is (5,0,0), so the slave's far end is (20,0,0), the nearest master end is
            // (10,0,0) and the vector is (10,0,0).
            Autodesk.Revit.DB.XYZ slaveFarPoint = slave.GetLine().GetFarEndPointTo(master.MiddlePoint());
            MasterExtendVec = slaveFarPoint - master.GetLine().GetNearEndPointTo(slaveFarPoint);
            //检查管线是否能被合并
            if (master.GetConnectorByVector(MasterExtendVec).IsConnected)
            {
                throw new InvalidOperationException("不能合并管线，因为要合并的一端已连接");
            }
        }
        #endregion

        #region methods

        public override IEnumerable<Element> Execute()
        {
            List<Element> newModels = new List<Element>();
            MEPCurve master = null;
            MEPCurve slave = null;

            using (var subTrans = new SubTransaction(Doc))
            {
                subTrans.Start();
                TryGetMepCurve(MasterId, out master);
                TryGetMepCurve(SlaveId, out slave);

                var model1Dir = master.GetDirectionVector().Normalize();
                var model2Dir = slave.GetDirectionVector().Normalize();

                // The top reference directions are read before the extension so
                // RectifySelfRotation can bring the master back to its earlier orientation
                // afterwards.
                var model1RefDir = master.GetSelfDirection(global::RevitCommon.RevitOrient.Top);
                var model2RefDir = slave.GetSelfDirection(global::RevitCommon.RevitOrient.Top);

                master.Extend(MasterExtendVec);
                // Regenerate so the master's geometry and connectors reflect the extension before
                // rotating and reconnecting.
                Doc.Regenerate();
                
                //矫正角度
                RectifySelfRotation(master, model1RefDir);

                //连接被合并管件的连接件到主管件
                var slaveConns = slave.GetConnectors(ConnectorType.Curve, false);
                if (slaveConns.Any())
                {
                    foreach (Connector conn in slaveConns)
                    {
                        // Each curve connector found on the slave is re-hosted on the master, so
                        // branches on the slave stay attached after the slave is deleted.
                        conn.ReconnectCurve(master);
                    }
                }
                Doc.Regenerate();
                //重新创建大小头
                if (slave.GetConnectorByVector(MasterExtendVec).IsConnected)
                {
                    var masterConn = master.GetConnectorByVector(MasterExtendVec);
                    var secPlconn = slave.GetConnectorByVector(MasterExtendVec).GetConnectedConnectors(ConnectorType.Physical | ConnectorType.Logical).FirstOrDefault();
                    var element = secPlconn.Owner as FamilyInstance;
                    if (element != null && element.IsValidObject)
                    {
                        var tempTransition = Doc.Create.NewTransitionFitting(masterConn, secPlconn);
                    }
                }
                //移除被合并的管线，并提交事物
                Doc.Delete(SlaveId);
                subTrans.Commit();
            }
            return newModels;
        }
        #endregion
    }
}
