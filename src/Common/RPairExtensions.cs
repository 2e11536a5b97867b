namespace Common
{
  /// <summary>
  ///   Extensions for the RPair type.
  /// </summary>
  public static class RPairExtensions
  {
    /// <summary>
    ///   Resets the specified pair to the state of default(RPair).
    /// </summary>
    /// <typeparam name="TFirst">The type of the first.</typeparam>
    /// <typeparam name="TSecond">The type of the second.</typeparam>
    /// <param name="pair">The pair.</param>
    /// <since>1.0.0</since>
    public static void Reset<TFirst, TSecond>( this RPair<TFirst, TSecond> pair )
    {
      // Both members go back to their type defaults, such as null for references and 0 for
      // numbers.
      pair.First  = default;
      pair.Second = default;
    }
  }
}
