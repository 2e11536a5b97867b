/*
 * Makes a tilted tee between two main curves and an angled branch by simulating a perpendicular
 * one. Inside a sub-transaction it copies the branch as a temporary straight piece running
 * sideways from the overlap point, runs TeeThreePerpendicular on it, and deletes the piece. If
 * that produced a tee and no elbow, the tee is aligned, rotated, relocated and reconnected to all
 * three original curves, and insulation is copied. If it produced an elbow, the sub-transaction is
 * rolled back and restarted, the missing main curve is deleted, and the remaining main and branch
 * are joined by an LConnection at 90 degrees.
 */
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MepConnection
{
	/// <summary>
	/// 三通连接三根管的斜三通，三通的范围定义，不需要参与计算
	/// 三管斜三通只在一个方向投影连接。所以所有其他角度都使用这个逻辑，
	/// 模拟出90度斜三通生成，使用三管正三通连接，保证几何图形投影下与其他方向角度的斜三通一致。
	/// </summary>
	public sealed class TeeThreeTilt : TeeThreeBase
	{
		public TeeThreeTilt
			(MEPCurve master1, MEPCurve master2, MEPCurve slave) :
			base(master1, master2, slave)
		{
			var m1 = GetMepCurve(MasterId1);
			var m2 = GetMepCurve(MasterId2);
			var s = GetMepCurve(SlaveId);
			// Perpendicular branches are rejected here, since this class only handles angled ones.
			if (m1.IsCenterPerpendicularTo(s) || m2.IsCenterPerpendicularTo(s))
			{
				throw new InvalidOperationException("三管斜三通传入的干管与支管垂直");
			}
		}

		public override IEnumerable<Element> Execute()
		{
			var result = new List<Element>();

			MEPCurve mm1 = null, mm2 = null, sm = null, createdSm = null;

			// 生成用于创建正三通的直管的参数
			Line mm1Line, mm2Line, createSmLine, overlapLine = null;
			// Directions are recorded before anything changes so ValidMepCurve can compare each
			// curve after reconnection.
			XYZ mm1Direction, mm2Direction, sDirection, smVector;
			FamilyInstance resultFailedTee = null;
			RPair<XYZ, XYZ> intersectionPair;

			using (var tempTrans = new SubTransaction(Doc))
			{
				tempTrans.Start();

				TryGetMepCurve(MasterId1, out mm1);
				TryGetMepCurve(MasterId2, out mm2);
				TryGetMepCurve(SlaveId, out sm);

				mm1Line = mm1.GetLine();
				mm2Line = mm2.GetLine();
				createSmLine = sm.GetLine();

				mm1Direction = mm1Line.Direction;
				mm2Direction = mm2Line.Direction;
				sDirection = createSmLine.Direction;

				// 通过干管方向与要生成的直管方向获取重叠的线段
				intersectionPair = mm1Line.GetOverlappedPoints(createSmLine);

				// 线段的偏转方向（与连接器Z的方向相反）
				smVector = mm1.IsRound() ? mm1.GetRoundSideVector(-SlaveConnZ) : mm1.GetSideVector(-SlaveConnZ);

				// 生成斜三通Revit间距直线
				overlapLine = Line.CreateBound(intersectionPair.Second, intersectionPair.Second + smVector * TEMP_LINE_LENGTH);

				// The copy keeps the branch's type and size but lies along overlapLine, giving the
				// perpendicular tee a branch of that shape.
				createdSm = MepCurveExt.CopyMepCurve(sm, overlapLine);

				var teeThreePerpendicular = new TeeThreePerpendicular(mm1, mm2, createdSm);
				var adjustElements = teeThreePerpendicular.Execute();

				// 删除生成的临时直管
				Doc.Delete(createdSm.Id);

				// 获取三通构件
				resultFailedTee = adjustElements.Where(e => e is FamilyInstance f && f.IsMepTee()).FirstOrDefault() as FamilyInstance;
				// An elbow in the results means the perpendicular step made a turn instead of a
				// tee.
				var elbow = adjustElements.Where(e => e is FamilyInstance f && f.IsMepElbow()).FirstOrDefault() as FamilyInstance;

				// 判断是否生成了正三通，如果成功生成了正三通，无后续事宜，如果是转弯，生成直弯通
				if (resultFailedTee != null && resultFailedTee.IsValidObject)
				{
					// 成功生成了三通构件直接调整
					if (elbow == null || !elbow.IsValidObject)
					{
						// 1.对齐管线，删除临时构件
						ClearTempFittings(resultFailedTee);

						// 2.矫正水平角度
						RectifyTeeBranchAngle(resultFailedTee, MasterConnZ1, SlaveConnZ);

						// 3.矫正管线位置
						RectifyTeeLocation(resultFailedTee, mm1, sm, SlaveConnZ);

						// 4.重新连接主管管线
						if (!mm1.GetConnectorByVector(MasterConnZ1).IsConnected)
						{
							ReconnectTee(resultFailedTee, mm1, MasterConnZ1);
							ValidMepCurve(mm1, mm1Direction, GetType().Name);
						}

						if (!mm2.GetConnectorByVector(MasterConnZ2).IsConnected)
						{
							ReconnectTee(resultFailedTee, mm2, MasterConnZ2);
							ValidMepCurve(mm2, mm2Direction, GetType().Name);
						}

						// 5.重新连接支管管线
						if (!sm.GetConnectorByVector(SlaveConnZ).IsConnected)
						{
							ReconnectTee(resultFailedTee, sm, SlaveConnZ);
							ValidMepCurve(sm, sDirection, this.GetType().Name);
						}

						// 复制保温
						RevitCommon.MepElementExt.CopyInsulationLining(resultFailedTee, sm, new Element[] { mm1, mm2, sm }, out var fi);
						result.AddRange(fi);

						// Skips the elbow fallback and goes straight to commit.
						goto FinishedAdjust;
					}
				}

				// 如果没有生成正三通，而是生成了转弯，撤销构件，使用干管与支管的弯头连接
				if (elbow != null && elbow.IsValidObject)
				{
					// 1.重新获取主管管线
					if (resultFailedTee == null || !resultFailedTee.IsValidObject)
					{
						TryGetMepCurve(MasterId1, out mm1);
						TryGetMepCurve(MasterId2, out mm2);
						TryGetMepCurve(SlaveId, out sm);

						MEPCurve mainMepCurve;
						ElementId mainMepId;

						// After an elbow, exactly one main curve is expected to be valid;
						// mainMepId is the id of the other one, which is deleted after the
						// rollback.
						if (mm1 != null && mm1.IsValidObject && (mm2 == null || !mm2.IsValidObject))
						{
							mainMepCurve = mm1;
							mainMepId = MasterId2;
						}
						else if (mm2 != null && mm2.IsValidObject && (mm1 == null || !mm1.IsValidObject))
						{
							mainMepCurve = mm2;
							mainMepId = MasterId1;
						}
						else
						{
							throw new InvalidOperationException("三管斜三通过程中的三管正三通执行完毕，生成了三通转弯头，但是两个主管图元都获取失败");
						}

						// 2.撤销之前生成的转弯三通
						tempTrans.RollBack();
						tempTrans.Start();

						// 3.删掉其中一根干管
						Doc.Delete(mainMepId);

						// 4.使用干管与支管连接成转弯
						var mepCurves = new List<MEPCurve> { mainMepCurve, sm };

						// Curves are put in StandardOrder before the elbow vectors are derived
						// from them.
						mepCurves = mepCurves.StandardOrder().ToList();

						var elbowVectors = ElbowBase.GetElbowVectors(mepCurves[0], mepCurves[1]);

						var lc = new LConnection(mepCurves[0], mepCurves[1], elbowVectors.First, elbowVectors.Second, Math.PI / 2);
						result.AddRange(lc.Execute());
					}
				}

			// Also reached when neither a tee nor an elbow was found, committing with an empty
			// result.
			FinishedAdjust:
				tempTrans.Commit();
			}

			return result;
		}
	}
}
