/*
 * Joins two MEP curves whose centerlines are skew, using a middle segment copied from the slave
 * and two obtuse elbows. The constructor derives the climb direction from the two points that
 * GetOverlapedPoints returns for the centerlines. Execute runs a line from the first of those
 * points along that direction until it meets the slave line, and lays the middle segment between
 * the two. It then elbows slave to middle and master to middle, checking after each elbow that no
 * curve was reversed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using JetBrains.Annotations;
using RevitCommon;
using Wintellect.PowerCollections;

namespace Connection
{
	public sealed class LDoubleElbow : ElbowBase
	{
		readonly double _climbAngle;
		/// <summary>
		/// Direction along which the middle segment is laid: the master elbow takes it as given and
		/// the slave elbow takes its negation.
		/// </summary>
		readonly XYZ _climbConnZ;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public LDoubleElbow([NotNull] MEPCurve master, [NotNull] MEPCurve slave, XYZ masConnZ, XYZ slaConnZ, double angle = Math.PI / 2) : base(
			master, slave, masConnZ, slaConnZ)
		{
			_climbAngle = angle.ToAcute2();
			MEPCurve mc = null, sc = null;
			TryGetMepCurve(MasterId, ref mc);
			TryGetMepCurve(SlaveId, ref sc);
			// Centerlines that are not perpendicular are accepted only when the slave is round; a
			// perpendicular pair passes whatever its section.
			if (!mc.IsCenterPerpendicularTo(sc) && !sc.IsRound())
			{
				throw new InvalidOperationException("仅当支管是圆管时才支持非垂直的L型贯通连接");
			}

			Pair<XYZ, XYZ> op = mc.GetLine().GetOverlapedPoints(sc.GetLine());
			// Equal points are treated as coplanar centerlines, which leave no offset for a
			// climbing segment to cover.
			if (op.First.IsAlmostEqualTo(op.Second))
			{
				_climbAngle = 0;
				_climbConnZ = XYZ.Zero;
				throw new InvalidOperationException("L型双弯头连接的主从管的中心线共面");
			}

			// Only two round curves climb at the requested angle, with the direction rotated from
			// SlaveConnZ toward the offset between the points. Any other pair falls back to a
			// right-angle climb straight along that offset, which is left unnormalized.
			if (mc.IsRound() && sc.IsRound())
			{
				_climbAngle = angle.ToAcute2();
				_climbConnZ = SlaveConnZ.RotateTo(op.First - op.Second, ClimbAngle);
			}
			else
			{
				_climbAngle = Math.PI / 2;
				_climbConnZ = op.First - op.Second;
			}
		}

		public double ClimbAngle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => _climbAngle;
		}

		public XYZ ClimbConnZ
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => _climbConnZ;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IEnumerable<Element> Execute()
		{
			var eles = new List<Element>();
			MEPCurve master = null, slave = null, middle = null;
			using (var tran = new SubTransaction(Doc))
			{
				tran.Start();
				TryGetMepCurve(MasterId, ref master);
				TryGetMepCurve(SlaveId, ref slave);
				// Directions are recorded before any fitting is placed so that ValidMepCurve can
				// compare each curve afterwards with how it originally ran.
				XYZ oriMasterDir = master.GetDirectionVector().Normalize();
				XYZ oriSlaveDir = slave.GetDirectionVector().Normalize();

				Pair<XYZ, XYZ> op = master.GetLine().GetOverlapedPoints(slave.GetLine());
				XYZ origin = op.First;
				// The unbound line from the first point along ClimbConnZ meets the slave
				// centerline where the middle segment must start.
				XYZ intersectPoint = Line.CreateUnbound(origin, ClimbConnZ)
					.UnboundIntersect(slave.GetLine());
				middle = slave.CopyMepCurve(intersectPoint, origin);
				XYZ midDir = middle.GetDirectionVector().Normalize();
				// The middle segment's end at the slave faces opposite to ClimbConnZ, so the slave
				// elbow gets the negated direction while the master elbow below gets it unchanged.
				var e = new ElbowObtuse(slave, middle, SlaveConnZ, -ClimbConnZ);
				IEnumerable<Element> newEles = e.Execute();

				ValidMepCurve(middle, midDir);
				ValidMepCurve(slave, oriSlaveDir);
				eles.AddRange(newEles);

				var m = new ElbowObtuse(master, middle, MasterConnZ, ClimbConnZ);
				newEles = m.Execute();

				ValidMepCurve(middle, midDir);
				ValidMepCurve(master, oriMasterDir);
				eles.AddRange(newEles);
				tran.Commit();
			}

			return eles;
		}
	}
}
