/*
 * Joins two parallel, non-collinear MEP curves in two steps: a short middle segment leaves the
 * master along Short1ConnZ, and an LConnection then joins it to the slave. Both Short1ConnZ and
 * ClimbConnZ must be non-zero. The middle segment is copied from the slave and ends where a line
 * from the master connector along Short1ConnZ crosses a plane through the slave's middle whose
 * normal is Short1ConnZ. It is returned together with the new fittings.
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
	public sealed class ParallelTripleElbow : ParallelBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ParallelTripleElbow([NotNull] MEPCurve elem1, [NotNull] MEPCurve elem2, double angle = Math.PI / 2) : base(elem1, elem2,
			angle)
		{
			if (elem1.IsCenterCollinearTo(elem2))
			{
				throw new InvalidOperationException("不能用三弯头对接两个中心线共线的管线");
			}

			ClimbConnZ.AssertNotZeroVector(nameof(ClimbConnZ));
			Short1ConnZ.AssertNotZeroVector(nameof(Short1ConnZ));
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

				Plane refPlane = PlaneRevit.CreateByNormalAndOrigin(Short1ConnZ, slave.MiddlePoint());
				XYZ origin = master.GetConnectorByVector(MasterConnZ).Origin;
				XYZ intersectPoint = refPlane.Intersect(Line.CreateUnbound(origin, Short1ConnZ));
				middle = slave.CopyMepCurve(origin, intersectPoint);
				XYZ midDir = middle.GetDirectionVector().Normalize();

				// The middle segment runs from the master connector toward the plane, so its end
				// at the master faces -Short1ConnZ and its other end faces Short1ConnZ, which is
				// what LConnection receives.
				var e = new ElbowObtuse(master, middle, MasterConnZ, -Short1ConnZ);
				newEles = e.Execute();
				Doc.Regenerate();

				// The master is checked right after its elbow, before the slave is touched.
				ValidMepCurve(master, oriMasterDir);
				ValidMepCurve(middle, midDir);
				eles.AddRange(newEles);

				var l = new LConnection(middle, slave, Short1ConnZ, SlaveConnZ, ClimbAngle);
				newEles = l.Execute();
				Doc.Regenerate();

				ValidMepCurve(slave, oriSlaveDir);
				ValidMepCurve(middle, midDir);
				eles.AddRange(newEles);
				eles.Add(middle);
				tran.Commit();
			}

			return eles;
		}
	}
}
