/*
 * Returns a TimeSpan as fractional seconds from its total milliseconds, so 1500 ms gives 1.5.
 */
namespace Common
{
	using System;
	using System.Runtime.CompilerServices;

	public static class TimeSpanExtensions
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double PreciseSeconds(this TimeSpan timeSpan)
		{
			return timeSpan.TotalMilliseconds / 1000d;
		}
	}
}
