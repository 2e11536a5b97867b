using System.Runtime.CompilerServices;

namespace Common
{
  /// <summary>
  /// Extension method for double.
  /// </summary>
  public static class DoubleExtensions
  {

    /// <summary>
    /// Formats with a fixed number of decimals, using the current culture's decimal separator.
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static string ToString2( this double value, int digit = 2 )
    {
      // A negative digit count is flipped, so -3 formats the same as 3. For example, 3.14159 with
      // the default gives "3.14".
      digit = System.Math.Abs( digit );
      return value.ToString( "F" + digit.ToString() );
    }

    /// <summary>
    /// Return true if the value is almost zero, false otherwise.
    /// </summary>
    /// <param name="value">A double number</param>
    /// <param name="tolerance">A tolerance for double number.</param>
    /// <returns>True if value is almost zero, false otherwise.</returns>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool IsAlmostZero( this double value, double tolerance = Constants.Epsilon )
    {
      // The default 1e-09 matches DoubleComparer.Default, so results agree with that comparer
      // unless a tolerance is passed.
      return DoubleUtils.IsAlmostZero( value, tolerance );
    }

    /// <summary>
    /// Return true if the value is equal to other with a tolerance.
    /// </summary>
    /// <param name="value">A  number</param>
    /// <param name="tolerance">A tolerance for number.</param>
    /// <returns>True if value equals otherwise.</returns>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool AlmostEquals( this double value, double other, double tolerance = Constants.Epsilon )
    {
      return DoubleUtils.AlmostEquals( value, other, tolerance );
    }

    /// <summary>
    /// Return result of comparison.
    /// </summary>
    /// <param name="value">A double number.</param>
    /// <param name="other">A double number.</param>
    /// <param name="tolerance">A tolerance for double numbers.</param>
    /// <returns>0 if abs (value-other) smaller than tolerance, -1 if value smaller than other, 1 if value larger than other.</returns>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static int Compare( this double value, double other, double tolerance = Constants.Epsilon )
    {
      // Returns the same result as DoubleComparer.Compare when called with an equal tolerance.
      return DoubleUtils.Compare( value, other, tolerance );
    }

    /// <summary>
    /// Return true if the value is positive, false otherwise.
    /// </summary>
    /// <param name="value">A double number.</param>
    /// <param name="tolerance">A tolerance for double number.</param>
    /// <returns>True if value greater than tolerance, false otherwise.</returns>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool IsPositive( this double value, double tolerance = Constants.Epsilon )
    {
      return DoubleUtils.IsPositive( value, tolerance );
    }

    /// <summary>
    /// Return true if the value is negative, false otherwise.
    /// </summary>
    /// <param name="value">A double number.</param>
    /// <param name="tolerance">A tolerance for double number.</param>
    /// <returns>True if value smaller than tolerance, false otherwise.</returns>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool IsNegative( this double value, double tolerance = Constants.Epsilon )
    {
      return DoubleUtils.IsNegative( value, tolerance );
    }

    /// <summary>
    /// value >other+tolerance
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool GreaterThan( this double value, double other, double tolerance = Constants.Epsilon )
    {
      // Each ordering helper passes the tolerance straight through, so callers that mix them
      // should pass the same tolerance to keep the results consistent.
      return DoubleUtils.GreaterThan( value, other, tolerance );
    }

    /// <summary>
    /// value >= other+tolerance
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool GreaterOrEqual( this double value, double other, double tolerance = Constants.Epsilon )
    {
      return DoubleUtils.GreaterOrEqual( value, other, tolerance );
    }

    /// <summary>
    /// value <other+tolerance
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool LessThan( this double value, double other, double tolerance = Constants.Epsilon )
    {
      return DoubleUtils.LessThan( value, other, tolerance );
    }

    /// <summary>
    /// value <= other+tolerance
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool LessOrEqual( this double value, double other, double tolerance = Constants.Epsilon )
    {
      return DoubleUtils.LessOrEqual( value, other, tolerance );
    }

    /// <summary>
    /// 变号
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static int GetSign( this double value, double tolerance = Constants.Epsilon )
    {
      // Sign test with a tolerance. Values within the tolerance of zero are handled by
      // DoubleUtils.GetSign, not by a plain Math.Sign.
      return DoubleUtils.GetSign( value, tolerance );
    }

    /// <summary>
    /// 给定一个数，返回比这个数大的那一个step倍数
    /// </summary>
    /// <param name="value">它表示一个数</param>
    /// <param name="step">它表示一个因子</param>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static double GetCeiling( this double value, double step, double tolerance = Constants.Epsilon )
    {
      // Every argument is forwarded as given. The step and tolerance together decide which
      // multiple is returned, so a caller that needs a stricter match must pass its own tolerance.
      return DoubleUtils.GetCeiling( value, step, tolerance );
    }

    /// <summary>
    /// 四舍五入
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static int Round( this double value )
    {
      // Returns int, so results are limited to the int range.
      return DoubleUtils.Round( value );
    }

    /// <summary>
    /// 是非数值
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool IsNaN( this double value )
    {
      // Takes no tolerance, because NaN is never equal to anything, including itself. The
      // tolerance-based helpers above give no special meaning to NaN.
      return double.IsNaN( value );
    }
  }
}
