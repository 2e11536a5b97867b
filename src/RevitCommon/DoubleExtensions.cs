/*
 * Extension methods on double that let callers convert a value in place, as in `x.UnitFtToMm()`.
 * Each method passes its receiver unchanged to the static method of UnitConversionUtils with the
 * same name and returns that result, so all arithmetic, rounding and handling of NaN or infinity
 * happen there. The attributes let the JIT inline the one-line wrappers, and let the debugger step
 * over them straight into UnitConversionUtils.
 */
using Autodesk.Revit.DB;
using Common;
using System.Runtime.CompilerServices;

namespace RevitCommon
{
	/// <summary>
	/// The methods come in inverse pairs: feet and millimetres, feet and metres, radians and
	/// degrees. Both UnitRadToDeg/UnitDegToRad and RadToDeg/DegToRad exist, and each pair calls
	/// separately named methods in UnitConversionUtils. A caller should keep to one pair so that a
	/// value converted out and back goes through matching methods.
	/// </summary>
	public static class DoubleExtensions
	{
		/// <summary>
		/// 将当前值作为英尺数进行单位换算。
		/// </summary>
		/// <param name="footValue">以英尺为单位的数值。</param>
		/// <returns>换算为毫米单位的数值。</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[System.Diagnostics.DebuggerStepThrough]
		public static double UnitFtToMm(this double footValue) => UnitConversionUtils.UnitFtToMm(footValue);

		/// <summary>
		/// 将当前值作为毫米数进行单位换算。
		/// </summary>
		/// <param name="mmValue">以毫米为单位的数值。</param>
		/// <returns>换算为英尺单位的数值。</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[System.Diagnostics.DebuggerStepThrough]
		public static double UnitMmToFt(this double mmValue) => UnitConversionUtils.UnitMmToFt(mmValue);

		/// <summary>
		/// 将当前值作为英尺数进行单位换算。
		/// </summary>
		/// <param name="footValue">以英尺为单位的数值。</param>
		/// <returns>换算为米单位的数值。</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[System.Diagnostics.DebuggerStepThrough]
		public static double UnitFtToMeter(this double footValue) => UnitConversionUtils.UnitFtToMeter(footValue);

		/// <summary>
		/// 将当前值作为米数进行单位换算。
		/// </summary>
		/// <param name="meterValue">以米为单位的数值。</param>
		/// <returns>换算为英尺单位的数值。</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[System.Diagnostics.DebuggerStepThrough]
		public static double UnitMeterToFt(this double meterValue) => UnitConversionUtils.UnitMeterToFt(meterValue);

		/// <summary>
		/// 将当前值作为弧度数进行单位换算。
		/// </summary>
		/// <param name="radianValue">弧度值。</param>
		/// <returns>换算为角度的数值。</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[System.Diagnostics.DebuggerStepThrough]
		public static double UnitRadToDeg(this double radianValue) => UnitConversionUtils.UnitRadToDeg(radianValue);

		/// <summary>
		/// 将当前值作为角度进行单位换算。
		/// </summary>
		/// <param name="degreeValue">角度值。</param>
		/// <returns>换算为弧度的数值。</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[System.Diagnostics.DebuggerStepThrough]
		public static double UnitDegToRad(this double degreeValue) => UnitConversionUtils.UnitDegToRad(degreeValue);

		/// <summary>
		/// 将当前值作为弧度数进行单位换算。
		/// </summary>
		/// <param name="radianValue">弧度值。</param>
		/// <returns>换算为角度的数值。</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[System.Diagnostics.DebuggerStepThrough]
		public static double RadToDeg(this double radianValue) => UnitConversionUtils.RadToDeg(radianValue);

		/// <summary>
		/// 将当前值作为角度进行单位换算。
		/// </summary>
		/// <param name="degreeValue">角度值。</param>
		/// <returns>换算为弧度的数值。</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[System.Diagnostics.DebuggerStepThrough]
		public static double DegToRad(this double degreeValue) => UnitConversionUtils.DegToRad(degreeValue);
	}
}
