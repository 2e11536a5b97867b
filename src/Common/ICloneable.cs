/*
 * Adds a strongly typed Clone to the non-generic ICloneable, hiding its object-returning version.
 */
using System;

namespace Common
{
    public interface ICloneable<T> : ICloneable
    {
        new T Clone();
    }
}
