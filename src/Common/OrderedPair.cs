using System;
using System.Collections.Generic;

namespace Common
{
  /// <summary>
  ///   A serializable immutable pair which ensures first value is equal or less than represents second value, moreover it
  ///   have order.
  /// </summary>
  /// <typeparam name="T">
  ///   The type of the element of the pair. It needs to be comparable to each other, by IComparer<T></T> or
  ///   IComparable, or IComparable<T></T>
  /// </typeparam>
  [Serializable]
  public struct OrderedPair<T> : IComparable, IComparable<OrderedPair<T>>, IEquatable<OrderedPair<T>>
  {
    /// <summary>
    ///   The first.
    /// </summary>
    public readonly T First;

    /// <summary>
    ///   The second.
    /// </summary>
    public readonly T Second;

    /// <summary>
    ///   The default comparer.
    /// </summary>
    private static readonly IComparer<T> Com = Comparer<T>.Default;

    /// <summary>
    ///   The default equality-comparer.
    /// </summary>
    private static readonly IEqualityComparer<T> EqCom = EqualityComparer<T>.Default;

    /// <summary>
    ///   Initializes a new instance of the <see cref="OrderedPair{T}" /> struct.
    ///   ensure first and second are ordered.
    /// </summary>
    /// <param name="first">The first.</param>
    /// <param name="second">The second.</param>
    /// <since>1.0.0</since>
    public OrderedPair( T first, T second )
    {
      // Strict less-than keeps the arguments as given; otherwise they swap, so First never
      // compares greater than Second. Example: (5, 3) stores First 3, Second 5, and equal values
      // swap harmlessly. Comparing two non-null values of a T that implements neither IComparable
      // form throws ArgumentException here.
      if ( Com.Compare( first, second ) < 0 )
      {
        First  = first;
        Second = second;
      }
      else
      {
        First  = second;
        Second = first;
      }
    }

    /// <summary>
    ///   Indicates whether this instance and a specified object are equal.
    /// </summary>
    /// <param name="obj">Another object.</param>
    /// <returns>
    ///   True if obj and this instance are the same type and represent the same value; otherwise, false.
    /// </returns>
    /// <since>1.0.0</since>
    public override bool Equals( object obj )
    {
      if ( obj is OrderedPair<T> other ) return Equals( other );
      return false;
    }

    /// <summary>
    ///   Indicates whether this instance and a specified object are equal.
    /// </summary>
    /// <param name="other">Another object.</param>
    /// <returns>
    ///   True if obj and this instance are the same type and represent the same value; otherwise, false.
    /// </returns>
    /// <since>1.0.0</since>
    public bool Equals( OrderedPair<T> other )
    {
      // Equality uses EqualityComparer while ordering uses Comparer, so pairs that compare as 0
      // are Equal only when T's two notions agree.
      return EqCom.Equals( First, other.First ) && EqCom.Equals( Second, other.Second );
    }

    /// <summary>
    ///   Returns the hash code for this instance.
    /// </summary>
    /// <returns>A 32-bit signed integer that is the hash code for this instance.</returns>
    /// <since>1.0.0</since>
    public override int GetHashCode()
    {
      // Null members hash to fixed constants. XOR ignores member order, which matters little
      // because construction already orders the members. A pair of two equal ints such as (7, 7)
      // hashes to 0.
      var h1 = First == null ? 1642088727 : First.GetHashCode();
      var h2 = Second == null ? 428791459 : Second.GetHashCode();
      return h1 ^ h2;
    }

    /// <summary>
    ///   Compares the current object with another object of the same type.
    /// </summary>
    /// <param name="other">An object to compare with this object.</param>
    /// <returns>
    ///   A negative value, zero or a positive value if this pair is less than, equal to or greater than <paramref name="other" />.
    /// </returns>
    /// <since>1.0.0</since>
    public int CompareTo( OrderedPair<T> other )
    {
      try
      {
        // Lexicographic: First decides and Second only breaks ties, e.g. (1, 9) sorts before (2,
        // 3).
        var r = Com.Compare( First, other.First );
        if ( r != 0 ) return r;
        return Com.Compare( Second, other.Second );
      }
      catch ( ArgumentException )
      {
        // An ArgumentException from the comparer becomes a NotSupportedException naming T when T
        // implements neither IComparable form. Any other ArgumentException is rethrown unchanged.
        const string message = "Type \"{0}\" does not implement IComparable<{0}> or IComparable.";
        if ( !typeof( IComparable<T> ).IsAssignableFrom( typeof( T ) ) && !typeof( IComparable ).IsAssignableFrom( typeof( T ) ) )
          throw new NotSupportedException( string.Format( message, typeof( T ).FullName ) );
        if ( !typeof( IComparable<T> ).IsAssignableFrom( typeof( T ) ) && !typeof( IComparable ).IsAssignableFrom( typeof( T ) ) )
          throw new NotSupportedException( string.Format( message, typeof( T ).FullName ) );
        throw;
      }
    }

    /// <summary>
    ///   Compares this instance with a specified object.
    /// </summary>
    /// <param name="obj">Another object.</param>
    /// <returns>
    ///   A negative value, zero or a positive value if this pair is less than, equal to or greater than <paramref name="obj" />.
    /// </returns>
    /// <since>1.0.0</since>
    int IComparable.CompareTo( object obj )
    {
      // Any other comparand, null included, is rejected with ArgumentException.
      if ( obj is OrderedPair<T> pair ) return CompareTo( pair );

      throw new ArgumentException( @"Comparand is not of the correct type.", nameof(obj) );
    }

    /// <summary>
    ///   Returns a text showing both values of this instance.
    /// </summary>
    /// <returns>A <see cref="T:System.String" /> containing the first and the second value.</returns>
    /// <since>1.0.0</since>
    public override string ToString()
    {
      const string message  = "First: {0}, Second: {1}";
      // Null members print as "null" rather than as empty text.
      var          itemText = First == null ? "null" : First.ToString();
      var          listText = Second == null ? "null" : Second.ToString();
      return string.Format( message, itemText, listText );
    }

    /// <summary>
    ///   Determines whether the specified object instances are considered equal.
    /// </summary>
    /// <param name="pair1">The first object to compare.</param>
    /// <param name="pair2">The second object to compare.</param>
    /// <returns>
    ///   <c>true</c> if both values of the pairs are equal; otherwise, <c>false</c> .
    /// </returns>
    /// <since>1.0.0</since>
    public static bool operator ==( OrderedPair<T> pair1, OrderedPair<T> pair2 )
    {
      // Same rule as Equals, so == and Equals always agree.
      return EqCom.Equals( pair1.First, pair2.First ) && EqCom.Equals( pair1.Second, pair2.Second );
    }

    /// <summary>
    ///   Determines whether the specified object instances are considered unequal.
    /// </summary>
    /// <param name="pair1">The first object to compare.</param>
    /// <param name="pair2">The second object to compare.</param>
    /// <returns>
    ///   <c>true</c> if any value of the pairs differs; otherwise, <c>false</c> .
    /// </returns>
    /// <since>1.0.0</since>
    public static bool operator !=( OrderedPair<T> pair1, OrderedPair<T> pair2 )
    {
      return !( pair1 == pair2 );
    }
  }
}
