/*
 * Joins a branch to a single unbroken main curve. It splits the main at the branch into two
 * curves, stores their ids in MasterId1 and MasterId2, and hands the three curves with ClimbAngle
 * to TeeThreeConnection. Its elements are returned after the sub-transaction commits.
 */
using Autodesk.Revit.DB;
using RevitCommon;
using System;
using System.Collections.Generic;

namespace MepConnection
{
	/// <summary>
	/// 两根管的三通连接，三通的范围定义，不需要参与计算
	/// </summary>
	public sealed class TeeTwoConnection : TeeTwoBase
	{
		public TeeTwoConnection(MEPCurve master, MEPCurve slave, double angle = Math.PI / 2)
			: base(master, slave)
		{
			// The angle defaults to a right angle and is passed through ToAcute2 before it is
			// stored.
			ClimbAngle = angle.ToAcute2();
		}

		/// <summary>
		/// 爬升角度
		/// </summary>
		public double ClimbAngle { get; private set; }

		public override IEnumerable<Element> Execute()
		{
			// 创建修改后的管段，返回给上级处理
			var result = new List<Element>();

			using (var tempTrans = new SubTransaction(Doc))
			{
				tempTrans.Start();

				var master = GetMepCurve(InputMasterId);
				var slave = GetMepCurve(SlaveId);

				// 将一根主管打断成两根主管
				var mainIds = TeeBase.BreakTeeMaster(master, slave);

				// 获取打断的结果
				MasterId1 = mainIds.First;
				// These ids are set on every Execute, since the split curves exist only after
				// BreakTeeMaster.
				MasterId2 = mainIds.Second;

				var mepCurveMaster = GetMepCurve(MasterId1);
				var mepCurveMaster2 = GetMepCurve(MasterId2);

				// 得到三个元素的方向向量
				var masterVec1 = mepCurveMaster.GetDirectionVector().Normalize();
				var masterVec2 = mepCurveMaster2.GetDirectionVector().Normalize();
				var slaveVec = slave.GetDirectionVector().Normalize();

				// 使用三管三通连接
				var teeThreeCmd = new TeeThreeConnection(mepCurveMaster, mepCurveMaster2, slave, ClimbAngle);
				var adjustElements = teeThreeCmd.Execute();

				// The split and the three-curve tee commit together as one sub-transaction.
				tempTrans.Commit();

				result.AddRange(adjustElements);
			}

			return result;
		}
	}
}
