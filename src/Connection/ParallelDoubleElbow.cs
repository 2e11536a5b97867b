/*
 * Joins two parallel, non-collinear MEP curves with a middle segment and two obtuse elbows.
 * Execute projects the master connector onto the plane that passes through the slave's middle and
 * holds SlaveConnZ and ClimbConnZ. From that projected point it runs a line along ClimbConnZ to
 * the slave centerline and copies the slave between the two points as the middle segment. It then
 * elbows slave to middle, and master to middle.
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
	public sealed class ParallelDoubleElbow : ParallelBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ParallelDoubleElbow([NotNull] MEPCurve elem1, [NotNull] MEPCurve elem2, double angle = Math.PI / 2) : base(elem1, elem2, angle)
		{
			if (elem1.IsCenterCollinearTo(elem2))
			{
				throw new InvalidOperationException("不能用双弯头对接两个中心线共线的管线");
			}

			ClimbConnZ.AssertNotZeroVector(nameof(ClimbConnZ));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IEnumerable<Element> Execute()
		{
			var eles = new List<Element>();
			MEPCurve master = null, slave = null, middle = null;

			using (var tran = new SubTransaction(Doc))
			{
				tran.Start();
				IEnumerable<Element> newEles;
				TryGetMepCurve(MasterId, ref master);
				TryGetMepCurve(SlaveId, ref slave);
				XYZ oriMasterDir = master.GetDirectionVector().Normalize();
				XYZ oriSlaveDir = slave.GetDirectionVector().Normalize();

				// The plane's normal is perpendicular to both SlaveConnZ and ClimbConnZ, so the
				// projection moves the master connector into the plane where the climb line can
				// meet the slave line.
				Plane refPlane =
					PlaneRevit.CreateByNormalAndOrigin(SlaveConnZ.CrossProduct(ClimbConnZ), slave.MiddlePoint());
				XYZ projMasOrigin = master.GetConnectorByVector(MasterConnZ)
					.Origin.Project(refPlane);
				XYZ intersectPoint = Line.CreateUnbound(projMasOrigin, ClimbConnZ)
					.UnboundIntersect(slave.GetLine());
				middle = slave.CopyMepCurve(intersectPoint, projMasOrigin);
				XYZ midDir = middle.GetDirectionVector().Normalize();

				var e = new ElbowObtuse(slave, middle, SlaveConnZ, -ClimbConnZ);
				newEles = e.Execute();

				// Regenerating lets the elbow's changes to the curves take effect before their
				// directions are checked.
				Doc.Regenerate();

				ValidMepCurve(slave, oriSlaveDir);
				ValidMepCurve(middle, midDir);
				eles.AddRange(newEles);

				var m = new ElbowObtuse(master, middle, MasterConnZ, ClimbConnZ);
				newEles = m.Execute();
				Doc.Regenerate();

				ValidMepCurve(master, oriMasterDir);
				ValidMepCurve(middle, midDir);
				eles.AddRange(newEles);
				// The middle segment is a new element, so it is returned along with the fittings.
				eles.Add(middle);
				tran.Commit();
			}

			return eles;
		}
	}
}
