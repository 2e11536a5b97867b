using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Common
{
  /// <summary>
  /// Comparer for sorting or ordering doubles where values closer than Tolerance count as equal.
  /// The tolerance is fixed at construction, so one instance can be shared freely.
  /// </summary>
  public class DoubleComparer : IComparer<double>
  {
    #region Private Fields
    /// <summary>
    /// The three shared instances are set once in the static constructor and never replaced.
    /// </summary>
    static readonly DoubleComparer defaultComparer;
    static readonly DoubleComparer defaultRoughComparer;
    static readonly DoubleComparer angleComparer;
    private readonly double toleranceValue;
    #endregion

    #region Public Properties
    /// <summary>
    /// Get a default DoubleComparer instance.
    /// </summary>
    public static DoubleComparer Default
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return defaultComparer;
      }
    }

    public static DoubleComparer DefaultRough
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return defaultRoughComparer;
      }
    }

    public static DoubleComparer AngleComparer
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return angleComparer;
      }
    }
    #endregion

    #region Constructors

    /// <summary>
    /// Constructs a DoubleComparer with a given tolerance.
    /// </summary>
    /// <param name="tolerance">A positive tolerance</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public DoubleComparer( double tolerance )
    {
      // Zero or negative tolerance is rejected here, so every instance, including those built by
      // the operator, has a positive tolerance.
      ArgumentHelperExtensions.AssertPositive( tolerance, "tolerance" );

      toleranceValue = tolerance;
    }
    #endregion

    #region Public Properties
    /// <summary>
    /// The tolerance used in the comparison.
    /// </summary>
    public double Tolerance
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return toleranceValue;
      }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Compares two numbers using the tolerance.
    /// </summary>
    /// <param name="x">First number to compare.</param>
    /// <param name="y">Second number to compare.</param>
    /// <returns>The result of comparison.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public int Compare( double x, double y )
    {
      // Uses the property rather than the field, so both give the same value because Tolerance
      // only returns the field.
      return DoubleUtils.Compare( x, y, Tolerance );
    }

    /// <summary>
    /// Creates a comparer whose tolerance is enlarged by a factor.
    /// </summary>
    /// <param name="comparer">A DoubleComparer instance.</param>
    /// <param name="factor">Enlarge factor for Compare.</param>
    /// <returns>A new DoubleComparer instance.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static DoubleComparer operator *( DoubleComparer comparer, double factor )
    {
      ArgumentHelperExtensions.AssertNotNull( comparer, "comparer" );
      // A positive factor keeps the new tolerance positive. A factor below 1 tightens the
      // tolerance and a factor above 1 loosens it.
      ArgumentHelperExtensions.AssertPositive( factor, "factor" );

      // Returns a new instance and leaves the original unchanged. For example, Default * 1000
      // gives a tolerance of 1e-06.
      return new DoubleComparer( comparer.Tolerance * factor );
    }
    #endregion
    [MethodImpl(MethodImplOptions.NoInlining)]
    static DoubleComparer()
    {
      // This tolerance matches the 1e-09 default used by the DoubleExtensions methods, so Default
      // and those methods agree.
      defaultComparer = new DoubleComparer( Constants.Epsilon );
      defaultRoughComparer = new DoubleComparer( 1.0000000000000002e-06 );
      angleComparer = new DoubleComparer( Constants.AngleTolerance );
    }
  }
}
