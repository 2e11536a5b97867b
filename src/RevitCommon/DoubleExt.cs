/*
 * Extension helpers on double that classify an angle in radians against Constants.RightAngle and π
 * using the tolerance Constants.Epsilon, and that convert lengths between Revit's internal decimal
 * feet and millimetres or metres through UnitUtils.
 */
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
	public static class DoubleExt
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsAcuteAngle(this double value)
		{
			// The lower test accepts a Compare result of zero against 0. The upper test needs a
			// negative result against the right angle, so a right angle itself is left to
			// IsRightAngle.
			return value.Compare(0.0, Constants.Epsilon) >= 0 && value.Compare(Constants.RightAngle, Constants.Epsilon) < 0;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsRightAngle(this double value)
		{
			return value.AlmostEquals(Constants.RightAngle, Constants.Epsilon);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsObtuseAngle(this double value)
		{
			// π is still obtuse here, because only a Compare result above zero against π rejects
			// the value.
			return value.Compare(Constants.RightAngle, Constants.Epsilon) > 0 && !(value.Compare(System.Math.PI, Constants.Epsilon) > 0);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double RevitInternalConvertTo(this double value, DisplayUnitType displayUnit)
		{
			// The value is read as Revit internal units and returned in displayUnit.
			return UnitUtils.ConvertFromInternalUnits(value, displayUnit);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double FtToMm(this double value)
		{
			return UnitUtils.Convert(value, DisplayUnitType.DUT_DECIMAL_FEET, DisplayUnitType.DUT_MILLIMETERS);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double MmToFt(this double value)
		{
			return UnitUtils.Convert(value, DisplayUnitType.DUT_MILLIMETERS, DisplayUnitType.DUT_DECIMAL_FEET);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double FtToMeter(this double value)
		{
			return UnitUtils.Convert(value, DisplayUnitType.DUT_DECIMAL_FEET, DisplayUnitType.DUT_METERS);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double MeterToFt(this double value)
		{
			return UnitUtils.Convert(value, DisplayUnitType.DUT_METERS, DisplayUnitType.DUT_DECIMAL_FEET);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double RadToDeg(double value)
		{
			// These are plain static methods, not extensions. For example, π/2 gives 90, and
			// DegToRad(90) gives π/2 back.
			return value * 180.0 / System.Math.PI;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double DegToRad(double value)
		{
			return value * System.Math.PI / 180.0;
		}
	}
}
