using System;
using System.Runtime.CompilerServices;

namespace Common
{
  /// <summary>
  /// 带容差的 double 比较与取整。
  /// </summary>
  public static class DoubleUtils
  {
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool IsAlmostZero( double value, double tolerance )
    {
      return Math.Abs( value ) <= tolerance;
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool AlmostEquals( double value, double other, double tolerance )
    {
      return Math.Abs( value - other ) <= tolerance;
    }

    /// <returns>0 if abs (value-other) is not larger than tolerance, -1 if value is smaller than other, 1 otherwise.</returns>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static int Compare( double value, double other, double tolerance )
    {
      if ( AlmostEquals( value, other, tolerance ) ) return 0;
      return value < other ? -1 : 1;
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool IsPositive( double value, double tolerance )
    {
      return value > tolerance;
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool IsNegative( double value, double tolerance )
    {
      return value < -tolerance;
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool GreaterThan( double value, double other, double tolerance )
    {
      return Compare( value, other, tolerance ) > 0;
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool GreaterOrEqual( double value, double other, double tolerance )
    {
      return Compare( value, other, tolerance ) >= 0;
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool LessThan( double value, double other, double tolerance )
    {
      return Compare( value, other, tolerance ) < 0;
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool LessOrEqual( double value, double other, double tolerance )
    {
      return Compare( value, other, tolerance ) <= 0;
    }

    /// <summary>
    /// 符号：容差内为 0。
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static int GetSign( double value, double tolerance )
    {
      return IsAlmostZero( value, tolerance ) ? 0 : Math.Sign( value );
    }

    /// <summary>
    /// 不小于 value 的最小的 step 倍数；value 在容差内等于某个倍数时返回该倍数。
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static double GetCeiling( double value, double step, double tolerance )
    {
      var times = value / step;
      var round = Math.Round( times );
      if ( AlmostEquals( round * step, value, tolerance ) ) return round * step;
      return Math.Ceiling( times ) * step;
    }

    /// <summary>
    /// 四舍五入（0.5 远离零）。
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static int Round( double value )
    {
      return (int)Math.Round( value, MidpointRounding.AwayFromZero );
    }
  }
}
