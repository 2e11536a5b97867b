/*
 * Joins the facing connectors of two parallel MEP curves directly with a single transition
 * fitting, then copies the slave's insulation and lining onto the result. Revit insertion failures
 * are rethrown as FailedInsertMepFittingException so that callers can recognise them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.Exceptions;
using JetBrains.Annotations;
using RevitCommon;

namespace Connection
{
	public sealed class ParallelTransition : ParallelBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ParallelTransition([NotNull] MEPCurve master, [NotNull] MEPCurve slave) : base(master,
			slave, Math.PI / 2)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IEnumerable<Element> Execute()
		{
			var eles = new List<Element>();
			MEPCurve master = null, slave = null;
			using (var tran = new SubTransaction(Doc))
			{
				tran.Start();

				TryGetMepCurve(MasterId, ref master);
				TryGetMepCurve(SlaveId, ref slave);
				Connector masCon = master.GetConnectorByVector(MasterConnZ);
				Connector slaCon = slave.GetConnectorByVector(SlaveConnZ);

				try
				{
					// The slave connector is passed first and the master connector second.
					FamilyInstance fitting = Doc.Create.NewTransitionFitting(slaCon, masCon);
					if (fitting != null && fitting.IsValidObject)
					{
						// Only the elements reported through fittings are returned, and only when
						// the fitting was created and is still valid.
						fitting.CopyInsulationLining(slave, new Element[] { master, slave }, out IEnumerable<FamilyInstance> fittings);
						eles.AddRange(fittings);
					}
				}
				catch (Autodesk.Revit.Exceptions.InvalidOperationException e) when (e.Message.ToLower().Contains("failed to insert"))
				{
					// Messages are lower-cased before matching, so the check ignores letter case.
					// The sub-transaction is left uncommitted when this exception escapes.
					throw new FailedInsertMepFittingException(e);
				}
				catch (Autodesk.Revit.Exceptions.InvalidOperationException e) when (e.Message.ToLower().Contains("no routing prefer"))
				{
					throw new FailedInsertMepFittingException(e);
				}

				tran.Commit();
			}

			return eles;
		}
	}
}
