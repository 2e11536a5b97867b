using System;

namespace Common
{
  /// <summary>
  ///   This is a short cut for implementing the ICloneable interface.
  /// </summary>
  /// <typeparam name="T">The type of the inheriting class. It MUST be the inheriting class (or a type that covers all inheriting classes).</typeparam>
  public abstract class CloneableBase<T> : ICloneable<T>, ICloneable
    where T : CloneableBase<T>
  {
    /// <summary>Clones this instance.</summary>
    /// <returns>New instance of T .</returns>
    public abstract T Clone();

    /// <summary>
    /// Routes the untyped ICloneable call to the typed Clone, so both interfaces yield the same new
    /// instance.
    /// </summary>
    object ICloneable.Clone()
    {
      return Clone();
    }
  }
}
