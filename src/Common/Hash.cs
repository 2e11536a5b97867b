/*
 * Folds hash codes into a running seed, mixing each one with a fixed constant and shifted copies
 * of the seed. The generic overloads turn each object into its hash code, with null counting as 0,
 * and fold a sequence left to right, so the order of items changes the result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Common
{
  public static class Hash
  {
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static int Combine( int seed, int hash )
    {
      return seed ^ ( hash + -1640531527 + ( seed << 6 ) + ( seed >> 2 ) );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static int Combine<T>( int seed, T obj )
    {
      return Combine( seed, (object) obj == null ? 0 : obj.GetHashCode() );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static int Combine<T>( int seed, params T[] objs )
    {
      objs.AssertNotNull(nameof (objs));
      for ( int index = 0; index < objs.Length; ++index )
        seed = Combine<T>( seed, objs[index] );
      return seed;
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static int Combine<T>( int seed, IEnumerable<T> objs )
    {
      objs.AssertNotNull(nameof (objs));
      return objs.Aggregate<T, int>( seed, new System.Func<int, T, int>( Combine<T> ) );
    }
  }
}
