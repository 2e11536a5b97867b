/*
 * Merges two aligned curves into one by lengthening the first and deleting the second, so no new
 * curve is created. The constructor rejects overlapping curves and derives MasterExtendVec, the
 * gap from the master's near end to the slave's far end. Execute extends the master by that vector
 * and moves the slave's curve connectors onto it. If the slave's far end was joined to a fitting,
 * it adds a transition fitting there, then deletes the slave, all in one sub-transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using RevitCommon;

namespace MepConnection
{
	/// <summary>
	/// 将两根对齐的管线延长销毁其中一根，不产生管线
	/// </summary>
	public sealed class CombineTwo : UnionBase
	{
		public CombineTwo(MEPCurve elem1, MEPCurve elem2)
			: base(elem1, elem2)
		{
			MEPCurve master = null, slave = null;
			TryGetMepCurve(MasterId, out master);
			TryGetMepCurve(SlaveId, out slave);

			// Overlapping curves are rejected before any endpoint is chosen.
			if (master.GetLine().IsOver(slave.GetLine()))
			{
				throw new NotSupportedException("不能合并交叠的管线");
			}

			// Example: master (0,0,0)-(10,0,0), slave (12,0,0)-(20,0,0); from master midpoint
			// (5,0,0) the slave's far end is (20,0,0), the master's near end is (10,0,0), so
			// MasterExtendVec is (10,0,0).
			var far = slave.GetLine().GetFarEndPointTo(master.Midpoint());
			MasterExtendVec = far - master.GetLine().GetNearEndPointTo(far);

			// The vector both sizes the extension and selects which master end grows, and that end
			// must be free.
			if (master.GetConnectorByVector(MasterExtendVec).IsConnected)
			{
				throw new NotSupportedException("不能合并管线，因为要合并的一端已连接");
			}
		}

		public XYZ MasterExtendVec { get; private set; }

		public override IEnumerable<Element> Execute()
		{
			var result = new List<Element>();
			MEPCurve master = null, slave = null;

			using (var trans = new SubTransaction(Doc))
			{
				trans.Start();

				TryGetMepCurve(MasterId, out master);
				TryGetMepCurve(SlaveId, out slave);

				var masterDir = master.GetDirectionVector().Normalize();
				var slaveDir = slave.GetDirectionVector().Normalize();

				// Top-side directions are captured before extending so RectifySelfRotation can
				// restore the master's roll afterwards.
				var masterTopSideDir = master.GetSelfDirection(RevitOrient.Top);
				var slaveTopSideDir = slave.GetSelfDirection(RevitOrient.Top);

				// 延长主管
				master.Extend(MasterExtendVec);
				// Regenerate so the extended geometry is current before rotation is corrected.
				Doc.Regenerate();

				ConnectionBase.RectifySelfRotation(master, masterTopSideDir);

				// 副管上的连接转接到延长后的主管
				var conns = slave.GetConnectors(ConnectorType.Curve);

				if (conns.Any())
				{
					foreach (var c in conns)
					{
						c.ReconnectCurve(master);
					}
				}

				Doc.Regenerate();

				//如果副管最远端还是连接的，说明之前连接了管件，需要生成过渡件
				if (slave.GetConnectorByVector(MasterExtendVec).IsConnected)
				{
					var masterConn = master.GetConnectorByVector(MasterExtendVec);
					var slaveConn =
						slave.GetConnectorByVector(MasterExtendVec).GetConnectedConnectors(ConnectorType.AllModes)
							.FirstOrDefault();
					// A transition is made only when the neighbour is a family instance that still
					// exists.
					if (slaveConn.Owner is FamilyInstance fi && fi.IsValidObject)
					{
						var transiton = Doc.Create.NewTransitionFitting(masterConn, slaveConn);
					}
				}

				// delete old slave part
				Doc.Delete(SlaveId);
				trans.Commit();
			}

			return result;
		}
	}
}
