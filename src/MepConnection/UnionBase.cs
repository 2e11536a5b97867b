/*
 * UnionBase holds the ids and connector directions shared by two-curve joins. UnionTwo checks that
 * two parallel curves are not side by side and picks their facing connector pair. In Execute it
 * inserts a union fitting between those connectors and copies insulation. Revit insert failures
 * are turned into FailedInsertMepFittingException.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RevitCommon;

namespace MepConnection
{
	public abstract partial class UnionBase : ConnectionBase
	{
		public ElementId MasterId { get; protected set; }

		public ElementId SlaveId { get; protected set; }

		/// <summary>
		/// The connector directions store BasisZ values; GetConnectorByVector uses them to find the
		/// same connectors again after curves are re-fetched.
		/// </summary>
		public XYZ MasterConnZ { get; protected set; }

		public XYZ SlaveConnZ { get; protected set; }

		/// <summary>
		/// The first curve is the master; a derived class may reassign the ids and directions.
		/// </summary>
		protected UnionBase(MEPCurve master, MEPCurve slave)
			: base(master, slave)
		{
			MasterId = master.Id;
			SlaveId = slave.Id;
		}
	}

	/// <summary>
	/// 连接两根平行管线的活接头连接
	/// </summary>
	public sealed class UnionTwo : UnionBase
	{
		public UnionTwo(MEPCurve master, MEPCurve slave)
			: base(master, slave)
		{
			// Example: master (0,0,0)-(10,0,0), slave (0,1,0)-(10,1,0); the slave midpoint
			// projects to (5,0,0), equal to the master midpoint, so the curves lie side by side
			// with no ends to join.
			if (master.Midpoint().IsAlmostEqualTo(slave.Midpoint().UnboundProject(master.GetLine())))
				throw new InvalidOperationException("两个平行管线的中点交叠，不能执行活接头连接。");

			MasterId = master.Id;

			SlaveId = slave.Id;
			var connZPair = master.GetParallelConnectorPair(slave, ConnectionBase.ANGLE_TOLERANCE);
			MasterConnZ = connZPair.First.BasisZ();
			// The pair's BasisZ values identify which end of each curve faces the other.
			SlaveConnZ = connZPair.Second.BasisZ();

			var masterConn = master.GetConnectorByVector(MasterConnZ);
			var slaveConn = slave.GetConnectorByVector(SlaveConnZ);

			// Both chosen ends must be free, or no union can be placed between them.
			masterConn.AssertNotConnected(nameof(masterConn));
			slaveConn.AssertNotConnected(nameof(slaveConn));
		}

		public override IEnumerable<Element> Execute()
		{
			var result = new List<Element>();
			MEPCurve master = null, slave = null;

			using (var tempTrans = new SubTransaction(Doc))
			{
				tempTrans.Start();

				try
				{
					TryGetMepCurve(MasterId, out master);
					TryGetMepCurve(SlaveId, out slave);

					var masterConn = master.GetConnectorByVector(MasterConnZ);
					var slaveConn = slave.GetConnectorByVector(SlaveConnZ);

					FamilyInstance unionFitting = Doc.Create.NewUnionFitting(slaveConn, masterConn);
					if (unionFitting != null && unionFitting.IsValidObject)
					{
						//复制保温
						RevitCommon.MepElementExt.CopyInsulationLining(unionFitting, slave, new Element[] { master, slave }, out var fi);
						result.AddRange(fi);
					}
				}
				//插入管件失败时抛出专用异常
				catch (Autodesk.Revit.Exceptions.InvalidOperationException ex) when (ex.Message.ToLower().Contains("failed to insert"))
				{
					throw new FailedInsertMepFittingException(ex);
				}
				catch (Autodesk.Revit.Exceptions.InvalidOperationException ex) when (ex.Message.ToLower().Contains("no routing prefer"))
				{
					throw new FailedInsertMepFittingException(ex);
				}

				tempTrans.Commit();
			}

			return result;
		}
	}
}
