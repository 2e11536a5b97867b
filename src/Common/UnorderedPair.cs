using System;
using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// Provides a simple pair class where the two elements are sorted in
    /// ascending order.
    /// </summary>
    /// <typeparam name="T">The single type of both elements of the pair.</typeparam>
    [Serializable]
    public partial struct UnorderedPair<T> : IComparable, IComparable<UnorderedPair<T>>,
        IEquatable<UnorderedPair<T>>
    {
        /// <summary>
        /// Static readonly fields exist once per closed generic type, so each T gets its own
        /// default comparers.
        /// </summary>
        private static readonly IComparer<T> Comparer = Comparer<T>.Default;
        private static readonly IEqualityComparer<T> EqualityComparer = EqualityComparer<T>.Default;

        /// <summary>
        /// Provides access to the first element of the pair.
        /// </summary>
        public readonly T First;

        /// <summary>
        /// Provides access to the second element of the pair.
        /// </summary>
        public readonly T Second;


        /// <summary>
        /// Initializes a new UnorderedPair<T> with the
        /// specified first and second values. Pair elements are compared (using
        /// <see cref="Comparer<T>.Default"/>) and ordered such that the
        /// lesser (according to the aforementioned comparer) is the first element.
        /// <br/>
        /// Performed such that:
        ///     UnorderedPair(M, N) == UnorderedPair(N, M)
        /// </summary>
        /// <param name="first">An object of type T.</param>
        /// <param name="second">An object of type T.</param>
        public UnorderedPair(KeyValuePair<T, T> keyAndValue)
            : this(keyAndValue.Key, keyAndValue.Value)
        { }

        public UnorderedPair(T first, T second)
        {
            // Sorting here is what makes UnorderedPair(M, N) equal UnorderedPair(N, M): (6, 5) and
            // (5, 6) both store First 5, Second 6. Ties take the swap branch. That is harmless
            // only while Compare returns 0 for equal elements alone; otherwise argument order
            // shows through and Equals can fail. Comparer<T>.Default ranks null before any
            // non-null value, so a null lands in First. A non-comparable T throws
            // ArgumentException here. default(UnorderedPair<T>) skips this constructor and holds
            // default(T) twice.
            if (Comparer.Compare(first, second) < 0)
            {
                First = first;
                Second = second;
            }
            else
            {
                First = second;
                Second = first;
            }
        }



        #region object Methods: Equals, GetHashCode
        /// <summary>
        /// Tests if this pair is equal to the specified object.
        /// </summary>
        /// <param name="obj">Object to test for equality.</param>
        /// <returns>True if the specified object is an UnorderedPair with equal elements.</returns>
        public override bool Equals(object obj)
        {
            // Only a boxed pair of the same T matches; a different T or null returns false.
            if (obj is UnorderedPair<T>)
            {
                UnorderedPair<T> other = (UnorderedPair<T>)obj;

                return (Equals(other));
            }

            return (false);
        }

        /// <summary>
        /// Type-safe test for equality.
        /// </summary>
        /// <param name="other">Object to test for equality.</param>
        /// <remarks>Generic collections delegate their Contains(T value) method to this method.</remarks>
        public bool Equals(UnorderedPair<T> other)
        {
            // Fields are compared in their stored, sorted order, which is why construction order
            // does not matter.
            return (EqualityComparer.Equals(First, other.First) &&
                EqualityComparer.Equals(Second, other.Second));
        }

        /// <summary>
        /// Generates an integer hashcode.
        /// </summary>
        /// <returns>An integer hashcode for use by the hashtable lookup table
        /// for hashed dictionaries.</returns>
        /// <remarks>With this method defined, x.Equals(y) must yield
        /// the same value as x.GetHashCode() == y.GetHashCode(),
        /// or unexpected behavior can occur.</remarks>
        public override int GetHashCode()
        {
            // Same scheme as RPair: null elements use fixed constants and the hashes are XORed.
            // Equal elements cancel, e.g. ints (7, 7) hash to 0.
            int firstHashCode = (First == null ? 1642088727 : First.GetHashCode());
            int secondHashCode = (Second == null ? 428791459 : Second.GetHashCode());

            return (firstHashCode ^ secondHashCode);
        }
        #endregion


        #region IComparable Members
        /// <summary>
        /// Compares this pair to another member of the same class and determines
        /// their ordinal order. Returns a negative value if this UnorderedPair is less than
        /// <paramref name="other"/>, 0 if they are equal, and a positive value if this pair is
        /// greater than the other object instance.
        /// </summary>
        /// <param name="other">An object of the same type to compare against.</param>
        /// <remarks>Comparer.Default<T> is used to perform element vs. element comparison.</remarks>
        public int CompareTo(UnorderedPair<T> other)
        {
            try
            {
                // Lexicographic on the sorted elements, so the smaller element decides, e.g. (1,
                // 9) sorts before (2, 3).
                int result = Comparer.Compare(First, other.First);

                if (result != 0)
                {
                    return result;
                }
                else
                {
                    return Comparer.Compare(Second, other.Second);
                }
            }
            catch (ArgumentException)
            {
                // this exception is probably caused by a failure to correctly extend the
                // T class. Do a sanity check. 

                string comparerExceptionMessage = "Type \"{0}\" does not implement IComparable<{0}> or IComparable.";


                // the generic exception message carries no useful information.  throw something smarter. 
                if (!typeof(IComparable<T>).IsAssignableFrom(typeof(T)) && !typeof(IComparable).IsAssignableFrom(typeof(T)))
                {
                    // T implements neither comparable interface, the case in which
                    // Comparer<T>.Default throws ArgumentException; rethrown as
                    // NotSupportedException naming T.
                    throw new NotSupportedException(string.Format(comparerExceptionMessage, typeof(T).FullName));
                }
                else if (!typeof(IComparable<T>).IsAssignableFrom(typeof(T)) && !typeof(IComparable).IsAssignableFrom(typeof(T)))
                {
                    throw new NotSupportedException(string.Format(comparerExceptionMessage, typeof(T).FullName));
                }
                else
                {
                    // some other exception
                    throw;
                }
            }
        }


        /// <summary>
        /// Compares this UnorderedPair to another object and determines their
        /// ordinal order.
        /// </summary>
        /// <param name="obj">An object to compare against.</param>
        /// <exception cref="System.ArgumentException">Thrown if the comparand instance is not
        /// of the same Type as target UnorderedPair instance.</exception>
        int IComparable.CompareTo(object obj)
        {
            // Null and other types throw ArgumentException.
            if (obj is UnorderedPair<T>)
            {
                UnorderedPair<T> other = (UnorderedPair<T>)obj;
                return CompareTo(other);
            }
            else
            {
                throw new ArgumentException("Comparand is not of the correct type.", "obj");
            }
        }
        #endregion


        #region ToString()
        /// <summary>
        /// Creates a human-readable representation of this UnorderedPair.
        /// </summary>
        /// <returns>A human-readable representation of this UnorderedPair.</returns>
        public override string ToString()
        {
            string firstToString = (First == null ? "null" : First.ToString());
            string secondToString = (Second == null ? "null" : Second.ToString());

            return string.Format("First: {0}, Second: {1}", firstToString, secondToString);
        }
        #endregion


        #region ==, != operators
        /// <summary>
        /// Tests for equality between two UnorderedPairs.
        /// </summary>
        /// <param name="pair1">Left-hand side.</param>
        /// <param name="pair2">Right-hand side.</param>
        /// <returns>True if the values of <paramref name="pair1"/> are equal to
        /// those of <paramref name="pair2"/>.</returns>
        public static bool operator ==(UnorderedPair<T> pair1, UnorderedPair<T> pair2)
        {
            // Same test as Equals. As a struct, neither operand can be null.
            return EqualityComparer.Equals(pair1.First, pair2.First) &&
                EqualityComparer.Equals(pair1.Second, pair2.Second);
        }

        /// <summary>
        /// Tests for inequality between two UnorderedPairs.
        /// </summary>
        /// <param name="pair1">Left-hand side.</param>
        /// <param name="pair2">Right-hand side.</param>
        /// <returns>True if the values of <paramref name="pair1"/> are not equal to 
        /// those of <paramref name="pair2"/>.</returns>
        public static bool operator !=(UnorderedPair<T> pair1, UnorderedPair<T> pair2)
        {
            return !(pair1 == pair2);
        }
        #endregion


        #region Casting to KeyValuePair and back (explicit)

        /// <summary>
        /// Converts this UnorderedPair to a <see cref="System.Collections.Generic.KeyValuePair"/>.
        /// </summary>
        /// <returns>A KeyValuePair object containing the values of this pair.</returns>
        public static explicit operator KeyValuePair<T, T>(UnorderedPair<T> pair)
        {
            // Yields the sorted order, not the constructor's: a pair built from (6, 5) converts to
            // key 5, value 6.
            return new KeyValuePair<T, T>(pair.First, pair.Second);
        }

        /// <summary>
        /// Converts this UnorderedPair to a <see cref="System.Collections.Generic.KeyValuePair"/>.
        /// </summary>
        /// <returns>A KeyValuePair object containing the values of this pair.</returns>
        public KeyValuePair<T, T> ToKeyValuePair()
        {
            return new KeyValuePair<T, T>(First, Second);
        }

        /// <summary>
        /// Converts the provided <paramref name="keyAndValue"/> instance
        /// to a new UnorderedPair.
        /// </summary>
        /// <param name="keyAndValue">KeyValuePair to convert.</param>
        /// <returns>A new UnorderedPair containing the values from <paramref name="keyAndValue"/>.
        /// </returns>
        public static explicit operator UnorderedPair<T>(KeyValuePair<T, T> keyAndValue)
        {
            return new UnorderedPair<T>(keyAndValue);
        }
        #endregion
    }


    /// <summary>
    /// Contains static methods for creation of new UnorderedPair<T> types.
    /// </summary>
    public static class UnorderedPair
    {
        /// <summary>
        /// Creates a new UnorderedPair containing the provided first and second values.
        /// </summary>
        /// <param name="first">Value for the first item in the pair.</param>
        /// <param name="second">Value for the second item in the pair.</param>
        /// <returns>An UnorderedPair containing the values from the provided parameters.</returns>
        public static UnorderedPair<T> Create<T>(T first, T second)
        {
            return new UnorderedPair<T>(first, second);
        }

    }
}
