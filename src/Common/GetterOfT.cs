/*
 * Holds a value together with a flag saying whether one was ever assigned, so a stored default
 * such as null or 0 differs from no value. The flag turns true in the value constructor or
 * SetValue and is never reset, and instances are created only inside this assembly.
 */
using System.Runtime.CompilerServices;

namespace Common
{
  public class Getter<T>
  {
    private bool hasValue;
    private T value;

    [MethodImpl( MethodImplOptions.NoInlining )]
    internal Getter()
    {
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    internal Getter( T value )
    {
      Value = value;
      HasValue = true;
    }

    internal bool HasValue
    {
      [MethodImpl( MethodImplOptions.NoInlining )]
      get
      {
        return hasValue;
      }
      [MethodImpl( MethodImplOptions.NoInlining )]
      private set
      {
        hasValue = value;
      }
    }

    public T Value
    {
      [MethodImpl( MethodImplOptions.NoInlining )]
      get
      {
        return this.value;
      }
      [MethodImpl( MethodImplOptions.NoInlining )]
      private set
      {
        this.value = value;
      }
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    internal void SetValue( T value )
    {
      Value = value;
      HasValue = true;
    }
  }
}
