// Replacement for Wintellect.PowerCollections' Triple<TFirst, TSecond, TThird> (package not served here): a value triple with value equality and ordering.
using System;
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
    [Serializable]
    public struct Triple<TFirst, TSecond, TThird> : IComparable, IComparable<Triple<TFirst, TSecond, TThird>>,
        IEquatable<Triple<TFirst, TSecond, TThird>>
    {
        public TFirst First;

        public TSecond Second;

        public TThird Third;

        public Triple(TFirst first, TSecond second, TThird third)
        {
            First = first;
            Second = second;
            Third = third;
        }

        public bool Equals(Triple<TFirst, TSecond, TThird> other)
        {
            return EqualityComparer<TFirst>.Default.Equals(First, other.First)
                && EqualityComparer<TSecond>.Default.Equals(Second, other.Second)
                && EqualityComparer<TThird>.Default.Equals(Third, other.Third);
        }

        public override bool Equals(object obj)
        {
            return obj is Triple<TFirst, TSecond, TThird> other && Equals(other);
        }

        public override int GetHashCode()
        {
            var first = First == null ? 0x1F9A5A2B : EqualityComparer<TFirst>.Default.GetHashCode(First);
            var second = Second == null ? 0x5C3B7D11 : EqualityComparer<TSecond>.Default.GetHashCode(Second);
            var third = Third == null ? 0x2E6D4F07 : EqualityComparer<TThird>.Default.GetHashCode(Third);
            return unchecked((first * 397 ^ second) * 397 ^ third);
        }

        public int CompareTo(Triple<TFirst, TSecond, TThird> other)
        {
            var result = Comparer<TFirst>.Default.Compare(First, other.First);
            if (result != 0)
            {
                return result;
            }
            result = Comparer<TSecond>.Default.Compare(Second, other.Second);
            return result != 0 ? result : Comparer<TThird>.Default.Compare(Third, other.Third);
        }

        int IComparable.CompareTo(object obj)
        {
            if (obj is Triple<TFirst, TSecond, TThird> other)
            {
                return CompareTo(other);
            }
            throw new ArgumentException("Object is not a Triple of the same types.", nameof(obj));
        }

        public override string ToString()
        {
            return $"First: {(First == null ? "null" : First.ToString())}, Second: {(Second == null ? "null" : Second.ToString())}, Third: {(Third == null ? "null" : Third.ToString())}";
        }

        public static bool operator ==(Triple<TFirst, TSecond, TThird> triple1, Triple<TFirst, TSecond, TThird> triple2) => triple1.Equals(triple2);

        public static bool operator !=(Triple<TFirst, TSecond, TThird> triple1, Triple<TFirst, TSecond, TThird> triple2) => !triple1.Equals(triple2);
    }
}
