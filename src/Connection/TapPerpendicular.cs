/*
 * Joins a slave MEP curve to the side of a perpendicular master with a takeoff fitting, then
 * copies the slave's insulation and lining onto the new fittings. Insertion failures reported by
 * Revit are rethrown as FailedInsertMepFittingException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.Exceptions;
using JetBrains.Annotations;
using RevitCommon;
using InvalidOperationException = Autodesk.Revit.Exceptions.InvalidOperationException;

namespace Connection
{
	/// <summary>
	///     三通
	/// </summary>
	public sealed class TapPerpendicular : TapTwoBase
	{
		/// <summary>
		/// Rejects any pair whose centerlines are not perpendicular before anything in the document
		/// changes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TapPerpendicular([NotNull] MEPCurve master, [NotNull] MEPCurve slave) : base(master, slave)
		{
			if (!master.IsCenterPerpendicularTo(slave))
			{
				// System.InvalidOperationException is named in full because the short name is
				// aliased to Revit's exception in this file.
				throw new System.InvalidOperationException("垂直接头连接只支持相互垂直的管线");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IEnumerable<Element> Execute()
		{
			var eles = new List<Element>();

			MEPCurve master = null, slave = null;
			using (var tran = new SubTransaction(Doc))
			{
				tran.Start();
				try
				{
					TryGetMepCurve(MasterId, ref master);
					TryGetMepCurve(SlaveId, ref slave);

					Connector slaCon = slave.GetConnectorByVector(SlaveConnZ);
					// The fitting attaches the slave's connector to the master curve itself rather
					// than to one of the master's connectors.
					FamilyInstance fitting = Doc.Create.NewTakeoffFitting(slaCon, master);
					if (fitting != null && fitting.IsValidObject)
					{
						fitting.CopyInsulationLining(slave, new Element[] { master, slave },
							out IEnumerable<FamilyInstance> fittings);
						eles.AddRange(fittings);
					}

					// Commit sits inside the try, so a failed insertion leaves the sub-transaction
					// uncommitted as the wrapped exception escapes.
					tran.Commit();
				}
				catch (InvalidOperationException e) when (e.Message.ToLower().Contains("failed to insert"))
				{
					throw new FailedInsertMepFittingException(e);
				}
				catch (InvalidOperationException e) when (e.Message.ToLower().Contains("no routing prefer"))
				{
					throw new FailedInsertMepFittingException(e);
				}
			}

			return eles;
		}
	}
}
