/*
 * Holds the shared state for strategies that join two parallel MEP curves. The curves are kept by
 * id and reloaded by each derived Execute, alongside the connector direction used on each curve
 * and two direction-and-angle pairs for the segments a joint may use. Derived classes read a
 * zero-length ClimbConnZ or Short1ConnZ as meaning that kind of segment is not available.
 */
using Autodesk.Revit.DB;

namespace Connection
{
	public abstract class ParallelBase : ConnectionBase
	{
		readonly ElementId _masterId;
		readonly ElementId _slaveId;
		readonly XYZ _masterConnZ;
		readonly XYZ _slaveConnZ;
		/// <summary>
		/// Angle and direction of the short first segment; ParallelTripleElbow lays its middle
		/// segment from the master connector along Short1ConnZ.
		/// </summary>
		readonly double _short1Angle;
		readonly XYZ _short1ConnZ;
		/// <summary>
		/// Angle and direction of the climbing segment between the two curves; both the double and
		/// the triple elbow joint require ClimbConnZ to be non-zero.
		/// </summary>
		readonly double _climbAngle;
		readonly XYZ _climbConnZ;

		public ElementId MasterId
		{
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get => _masterId;
		}

		public ElementId SlaveId
		{
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get => _slaveId;
		}

		public XYZ MasterConnZ
		{
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get => _masterConnZ;
		}

		public XYZ SlaveConnZ
		{
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get => _slaveConnZ;
		}

		public double Short1Angle
		{
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get => _short1Angle;
		}

		public XYZ Short1ConnZ
		{
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get => _short1ConnZ;
		}

		public double ClimbAngle
		{
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get => _climbAngle;
		}

		public XYZ ClimbConnZ
		{
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get => _climbConnZ;
		}
	}
}
