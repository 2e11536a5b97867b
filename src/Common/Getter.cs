/*
 * Null-safe wrappers over Getter<T>: a null reference counts as having no value, GetValue then
 * yields default(T), and SetValue creates the instance through the ref parameter when it is null.
 */
using System.Runtime.CompilerServices;

namespace Common
{
  public static class Getter
  {
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool HasValue<T>( Getter<T> getter )
    {
      return getter?.HasValue ?? false;
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static Getter<T> SetValue<T>( ref Getter<T> getter, T value )
    {
      if ( getter == null )
        getter = new Getter<T>( value );
      else
        getter.SetValue( value );
      return getter;
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static T GetValue<T>( Getter<T> getter )
    {
      return !HasValue( getter ) ? default ( T ) : getter.Value;
    }
  }
}
