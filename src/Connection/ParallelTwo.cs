/*
 * Joins two parallel MEP curves by trying progressively simpler joints: first a triple-elbow run,
 * then a double-elbow run, then a direct combine, union or transition fitting. Each attempt runs
 * in its own nested sub-transaction inside one outer sub-transaction. An elbow attempt is rolled
 * back when a curve ends up reversed or Revit fails to insert a fitting, so the next attempt
 * starts from the unchanged curves. Whether ClimbConnZ and Short1ConnZ are zero decides which
 * attempts are made.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using JetBrains.Annotations;
using RevitCommon;

namespace Connection
{
	public sealed class ParallelTwo : ParallelBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ParallelTwo([NotNull] MEPCurve master, [NotNull] MEPCurve slave, double angle = Math.PI / 2) : base(
			master, slave, angle)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IEnumerable<Element> Execute()
		{
			var eles = new List<Element>();
			using (var tran1 = new SubTransaction(Doc))
			{
				tran1.Start();
				MEPCurve mc = null, sc = null;
				TryGetMepCurve(MasterId, ref mc);
				TryGetMepCurve(SlaveId, ref sc);
				// Recorded once, before any attempt, so every validation compares against the
				// curves' original directions.
				XYZ masDir = mc.GetDirectionVector().Normalize();
				XYZ slaDir = sc.GetDirectionVector().Normalize();

				// flag stays true while no joint has succeeded; skipDoubleElbow sends the code
				// straight to the direct joint.
				bool flag = true;
				bool skipDoubleElbow = false;
				// With ClimbConnZ set and Short1ConnZ zero, only the triple elbow is skipped. With
				// both zero, both elbow attempts are skipped. ClimbConnZ zero with Short1ConnZ set
				// is rejected.
				if (ClimbConnZ.IsZeroLength() || Short1ConnZ.IsZeroLength())
				{
					if (!ClimbConnZ.IsZeroLength() && Short1ConnZ.IsZeroLength())
					{
						flag = true;
					}
					else if (ClimbConnZ.IsZeroLength() && Short1ConnZ.IsZeroLength())
					{
						flag = true;
						skipDoubleElbow = true;
					}
					else
					{
						throw new NotSupportedException("平行对接条件错误");
					}
				}
				else
				{
					using (var tran2 = new SubTransaction(Doc))
					{
						tran2.Start();
						// The curves are reloaded by id at each attempt so that each attempt works
						// on the document's current elements.
						TryGetMepCurve(MasterId, ref mc);
						TryGetMepCurve(SlaveId, ref sc);

						try
						{
							var triple = new ParallelTripleElbow(mc, sc, ClimbAngle);
							IEnumerable<Element> newEles = triple.Execute();
							Doc.Regenerate();

							ValidMepCurve(mc, masDir);
							ValidMepCurve(sc, slaDir);
							tran2.Commit();
							flag = false;
							eles.AddRange(newEles);
						}
						catch (ValidMepCurveException)
						{
							tran2.RollBack();
							flag = true;
						}
						catch (Autodesk.Revit.Exceptions.InvalidOperationException e) when (e.Message.Contains("failed to insert"))
						{
							// Unlike the check in ParallelTransition, this message match is
							// case-sensitive.
							tran2.RollBack();
							flag = true;
						}
					}
				}

				if (flag && !skipDoubleElbow)
				{
					using (var tran3 = new SubTransaction(Doc))
					{
						tran3.Start();
						TryGetMepCurve(MasterId, ref mc);
						TryGetMepCurve(SlaveId, ref sc);
						try
						{
							var dou = new ParallelDoubleElbow(mc, sc, ClimbAngle);
							IEnumerable<Element> newEles = dou.Execute();
							Doc.Regenerate();

							ValidMepCurve(mc, masDir);
							ValidMepCurve(sc, slaDir);
							tran3.Commit();
							flag = false;
							eles.AddRange(newEles);
						}
						catch (ValidMepCurveException)
						{
							tran3.RollBack();
							flag = true;
						}
						catch (Autodesk.Revit.Exceptions.InvalidOperationException e) when (e.Message.Contains("failed to insert"))
						{
							tran3.RollBack();
							flag = true;
						}
					}
				}

				if (flag)
				{
					using (var tran4 = new SubTransaction(Doc))
					{
						tran4.Start();
						TryGetMepCurve(MasterId, ref mc);
						TryGetMepCurve(SlaveId, ref sc);

						Connector masCon = mc.GetConnectorByVector(MasterConnZ);
						Connector slaCon = sc.GetConnectorByVector(SlaveConnZ);

						try
						{
							// Combine is tried before union, and a transition fitting is used only
							// when neither is possible.
							if (masCon.CanCombine(slaCon))
							{
								var combine = new CombineTwo(mc, sc);
								IEnumerable<Element> newEles = combine.Execute();
								eles.AddRange(newEles);
							}
							else if (masCon.CanUnion(slaCon))
							{
								var union = new UnionTwo(mc, sc);
								IEnumerable<Element> newEles = union.Execute();
								eles.AddRange(newEles);
							}
							else
							{
								var trans = new ParallelTransition(mc, sc);
								IEnumerable<Element> newEles = trans.Execute();
								eles.AddRange(newEles);
							}

							tran4.Commit();
							flag = false;
						}
						catch (Exception e)
						{
							// Any failure of this last attempt is wrapped in a new exception,
							// since no further fallback exists.
							tran4.Commit();
							throw new Exception("平行对接最终尝试直接过渡件发生异常", e);
						}
					}
				}

				tran1.Commit();
			}

			return eles;
		}
	}
}
