// Replacement for Wintellect.PowerCollections' Pair<TFirst, TSecond> (package not served here): a value pair with value equality and ordering.
using System;
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
    [Serializable]
    public struct Pair<TFirst, TSecond> : IComparable, IComparable<Pair<TFirst, TSecond>>, IEquatable<Pair<TFirst, TSecond>>
    {
        public TFirst First;

        public TSecond Second;

        public Pair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }

        public bool Equals(Pair<TFirst, TSecond> other)
        {
            return EqualityComparer<TFirst>.Default.Equals(First, other.First)
                && EqualityComparer<TSecond>.Default.Equals(Second, other.Second);
        }

        public override bool Equals(object obj)
        {
            return obj is Pair<TFirst, TSecond> other && Equals(other);
        }

        public override int GetHashCode()
        {
            var first = First == null ? 0x1F9A5A2B : EqualityComparer<TFirst>.Default.GetHashCode(First);
            var second = Second == null ? 0x5C3B7D11 : EqualityComparer<TSecond>.Default.GetHashCode(Second);
            return unchecked(first * 397 ^ second);
        }

        public int CompareTo(Pair<TFirst, TSecond> other)
        {
            var result = Comparer<TFirst>.Default.Compare(First, other.First);
            return result != 0 ? result : Comparer<TSecond>.Default.Compare(Second, other.Second);
        }

        int IComparable.CompareTo(object obj)
        {
            if (obj is Pair<TFirst, TSecond> other)
            {
                return CompareTo(other);
            }
            throw new ArgumentException("Object is not a Pair of the same types.", nameof(obj));
        }

        public override string ToString()
        {
            return $"First: {(First == null ? "null" : First.ToString())}, Second: {(Second == null ? "null" : Second.ToString())}";
        }

        public static bool operator ==(Pair<TFirst, TSecond> pair1, Pair<TFirst, TSecond> pair2) => pair1.Equals(pair2);

        public static bool operator !=(Pair<TFirst, TSecond> pair1, Pair<TFirst, TSecond> pair2) => !pair1.Equals(pair2);
    }
}
