using System;
using System.Collections.Generic;

using Wintellect.PowerCollections;

namespace Common
{
    /// <summary>
    /// Provides a base class to simplify the creation of custom pair classes.
    /// The two elements are exposed as the First and Second properties.
    /// 
    /// e.g. public class StringPair : RPair&lt;String, String&gt; { }
    /// </summary>
    /// <typeparam name="TFirst">The type of the first object of the pair.</typeparam>
    /// <typeparam name="TSecond">The type of the second object of the pair.</typeparam>
    [Serializable]
    public partial class RPair<TFirst, TSecond> : IEquatable<RPair<TFirst, TSecond>>,
        IComparable, IComparable<RPair<TFirst, TSecond>>
    {
        /// <summary>
        /// Provides ordering for the first element of the pair.
        /// </summary>
        protected static readonly IComparer<TFirst> FirstComparer =
            Comparer<TFirst>.Default;

        /// <summary>
        /// Provides ordering for the second element of the pair.
        /// </summary>
        private static readonly IComparer<TSecond> SecondComparer =
            Comparer<TSecond>.Default;

        /// <summary>
        /// Provides equality comparison for the first element of the pair.
        /// </summary>
        private static readonly IEqualityComparer<TFirst> FirstEqualityComparer =
            EqualityComparer<TFirst>.Default;

        /// <summary>
        /// Provides equality comparison for the second element of the pair.
        /// </summary>
        private static readonly IEqualityComparer<TSecond> SecondEqualityComparer =
            EqualityComparer<TSecond>.Default;



        /// <summary>
        /// Provides access to the first element of the pair.
        /// </summary>
        private TFirst _first;

        /// <summary>
        /// Provides access to the second element of the pair.
        /// </summary>
        private TSecond _second;


        /// <summary>
        /// Initializes a new RPair<TFirst, TSecond> from default
        /// values for each type.
        /// </summary>
        public RPair()
        { }

        /// <summary>
        /// Initializes a new RPair<TFirst, TSecond> with the
        /// specified first and second values.
        /// </summary>
        /// <param name="first">An object of type TFirst.</param>
        /// <param name="second">An object of type TSecond.</param>
        public RPair(TFirst first, TSecond second)
        {
            // Values go through the protected setters, the same path derived classes use to change
            // them later.
            First = first;
            Second = second;
        }

        public RPair(KeyValuePair<TFirst, TSecond> keyAndValue)
            : this(keyAndValue.Key, keyAndValue.Value)
        { }

        public RPair(Wintellect.PowerCollections.Pair<TFirst, TSecond> pair)
            : this(pair.First, pair.Second)
        { }


        /// <summary>
        /// Gets the first element of the pair.  Can only be
        /// set within derived implementation.
        /// </summary>
        public TFirst First
        {
            get { return _first; }

            // Derived classes may replace values after construction, but GetHashCode reads them,
            // so changing a pair that is already a hash key makes later lookups miss it.
            protected internal set { _first = value; }
        }

        /// <summary>
        /// Gets the second element of the pair.  Can only be
        /// set within derived implementation.
        /// </summary>
        public TSecond Second
        {
            get { return _second; }

            protected internal set { _second = value; }
        }


        /// <summary>
        /// Tests if this pair is equal to the specified object.
        /// </summary>
        /// <param name="obj">Object to test for equality.</param>
        /// <returns>
        /// True if the specified object is a pair of the same type with equal elements.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (this == obj)
            {
                return true;
            }

            // The runtime type must match exactly, so an RUnorderedPair<int> never equals an
            // RPair<int, int> holding the same values, and neither do two different subclasses.
            if (GetType() != obj.GetType())
            {
                return false;
            }

            // The type check above guarantees this cast succeeds, so the typed overload never
            // receives null from here.
            return Equals(obj as RPair<TFirst, TSecond>);
        }

        /// <summary>
        /// Type-safe test for equality.
        /// </summary>
        /// <param name="other">Object to test for equality.</param>
        /// <returns>
        /// True if the specified object is a pair of the same type with equal elements.
        /// </returns>
        /// <remarks>
        /// Generic collections delegate their Contains(T value) method to this method.
        /// </remarks>
        public bool Equals(RPair<TFirst, TSecond> other)
        {
            if (other == null)
            {
                return false;
            }

            if (this == other)
            {
                return true;
            }

            // Repeated because this overload can be called directly with a subclass instance,
            // without going through Equals(object).
            if (GetType() != other.GetType())
            {
                return false;
            }


            // The default equality comparers accept nulls: two null elements are equal, and a null
            // never equals a non-null.
            return FirstEqualityComparer.Equals(First, other.First) &&
                SecondEqualityComparer.Equals(Second, other.Second);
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
            // Fixed constants stand in for the hash of a null element. XOR ignores order, so (3,
            // 5) and (5, 3) collide, and equal elements cancel, e.g. ints (7, 7) hash to 0. Equal
            // pairs still hash alike because both elements use their own GetHashCode.
            int firstHashCode = (First == null ? 1642088727 : First.GetHashCode());
            int secondHashCode = (Second == null ? 428791459 : Second.GetHashCode());

            return (firstHashCode ^ secondHashCode);
        }


        /// <summary>
        /// Compares this pair to another member of the same class and determines
        /// their ordinal order. Returns a negative value if this RPair is less than <paramref name="other">,
        /// 0 if they are equal, and a positive value if this RPair is greater than the other object
        /// instance.
        /// </summary>
        /// <param name="other">An object of the same type to compare against.</param>
        /// <returns>A value indicating this pair's ordinal order
        /// versus another.</returns>
        /// <remarks>First is compared using the default IComparer<TFirst>, then Second
        /// is compared using the default IComparer<TSecond>.
        /// </remarks>
        public int CompareTo(RPair<TFirst, TSecond> other)
        {
            // Ordering is lexicographic: First decides and Second only breaks ties, e.g. (1, 9)
            // sorts before (2, 0). other must not be null, or reading other.First throws
            // NullReferenceException, which is not caught here. The runtime type is not compared,
            // so pairs of different subclasses can compare as 0 while Equals is false.
            try
            {
                int result = FirstComparer.Compare(First, other.First);

                if (result != 0)
                {
                    return result;
                }
                else
                {
                    return SecondComparer.Compare(Second, other.Second);
                }
            }
            catch (ArgumentException)
            {
                // this exception is probably caused by a failure to correctly extend the
                // TFirst and/or TSecond class. Do a sanity check. 

                string comparerExceptionMessage = "Type \"{0}\" does not implement IComparable<{0}> or IComparable.";


                // the generic exception message carries no useful information.  throw something smarter. 
                if (!typeof(IComparable<TFirst>).IsAssignableFrom(typeof(TFirst)) &&
                    !typeof(IComparable).IsAssignableFrom(typeof(TFirst)))
                {
                    // Comparer<TFirst>.Default throws ArgumentException when TFirst implements
                    // neither IComparable<TFirst> nor IComparable; that case is rethrown as
                    // NotSupportedException naming the type.
                    throw new NotSupportedException(string.Format(comparerExceptionMessage, typeof(TFirst).FullName));
                }
                else if (!typeof(IComparable<TSecond>).IsAssignableFrom(typeof(TSecond)) &&
                    !typeof(IComparable).IsAssignableFrom(typeof(TSecond)))
                {
                    // Checked only after TFirst passes, so when both types fail the message names
                    // TFirst. When both types are comparable, the original ArgumentException is
                    // rethrown unchanged.
                    throw new NotSupportedException(string.Format(comparerExceptionMessage, typeof(TSecond).FullName));
                }
                else
                {
                    // some other exception
                    throw;
                }
            }
        }


        /// <summary>
        /// Compares this pair to another object and determines their
        /// ordinal order.
        /// </summary>
        /// <param name="obj">An object to compare against.</param>
        /// <returns>A value indicating this pair's ordinal order
        /// versus another.</returns>
        /// <exception cref="System.ArgumentException">Thrown if the comparand instance is not
        /// of the same Type as target pair instance.</exception>
        int IComparable.CompareTo(object obj)
        {
            // Subclass instances pass this test. Null and other types throw ArgumentException
            // instead of sorting first.
            if (obj is RPair<TFirst, TSecond>)
            {
                return CompareTo((RPair<TFirst, TSecond>)obj);
            }
            else
            {
                throw new ArgumentException("Comparand is not of the correct type.", "obj");
            }
        }


        /// <summary>
        /// Creates a human-readable representation of this pair.
        /// </summary>
        /// <returns>A human-readable representation of this pair.</returns>
        public override string ToString()
        {
            // Null elements print as the word null, e.g. "First: 1, Second: null".
            string firstToString = (First == null ? "null" : First.ToString());
            string secondToString = (Second == null ? "null" : Second.ToString());

            return string.Format("First: {0}, Second: {1}", firstToString, secondToString);
        }


        /// <summary>
        /// Converts <paramref name="pair"/> to a <see cref="System.Collections.Generic.KeyValuePair"/>.
        /// </summary>
        /// <param name="pair">Pair to convert.</param>
        /// <returns>A KeyValuePair object containing the values of <paramref name="pair"/>.</returns>
        public static explicit operator KeyValuePair<TFirst, TSecond>(RPair<TFirst, TSecond> pair)
        {
            // A null pair throws NullReferenceException. The cast is explicit, so it never happens
            // implicitly.
            return new KeyValuePair<TFirst, TSecond>(pair.First, pair.Second);
        }


        /// <summary>
        /// Converts this pair to a <see cref="System.Collections.Generic.KeyValuePair"/>.
        /// </summary>
        /// <returns>A KeyValuePair object containing the values of this pair.</returns>
        public KeyValuePair<TFirst, TSecond> ToKeyValuePair()
        {
            return new KeyValuePair<TFirst, TSecond>(First, Second);
        }

        /// <summary>
        /// Converts the provided <paramref name="keyAndValue"/> instance
        /// to a new RPair<TFirst, TSecond>.
        /// </summary>
        /// <param name="keyAndValue">KeyValuePair to convert.</param>
        /// <returns>A new RPair<TFirst, TSecond> containing the values from <paramref name="keyAndValue"/>.
        /// </returns>
        public static explicit operator RPair<TFirst, TSecond>(KeyValuePair<TFirst, TSecond> keyAndValue)
        {
            return new RPair<TFirst, TSecond>(keyAndValue);
        }


        /// <summary>
        /// Converts this RPair<TFirst, TSecond> to a <see cref="Wintellect.PowerCollections.Pair"/>.
        /// </summary>
        /// <returns>A new Pair instance containing the values of this pair.</returns>
        public static explicit operator Wintellect.PowerCollections.Pair<TFirst, TSecond>(RPair<TFirst, TSecond> pair)
        {
            // Gives the same values as ToPair. A null pair throws NullReferenceException.
            return new Wintellect.PowerCollections.Pair<TFirst, TSecond>(pair.First, pair.Second);
        }

        /// <summary>
        /// Converts this RPair<TFirst, TSecond> to a <see cref="Wintellect.PowerCollections.Pair"/>.
        /// </summary>
        /// <returns>A new Pair instance containing the values of this pair.</returns>
        public Wintellect.PowerCollections.Pair<TFirst, TSecond> ToPair()
        {
            return Pair.Create(First, Second);
        }

        /// <summary>
        /// Converts the provided <paramref name="pair"/> instance to a new RPair<TFirst, TSecond>.
        /// </summary>
        /// <param name="pair">Pair to convert.</param>
        /// <returns>A new RPair<TFirst, TSecond> containing the values from <paramref name="pair"/>.</returns>
        public static explicit operator RPair<TFirst, TSecond>(Wintellect.PowerCollections.Pair<TFirst, TSecond> pair)
        {
            return new RPair<TFirst, TSecond>(pair);
        }

    }


    /// <summary>
    /// Contains static methods for creation of new Pair types.
    /// </summary>
    public static class RPair
    {
        /// <summary>
        /// Creates a new RPair<TFirst, TSecond> containing the provided first and second values.
        /// </summary>
        /// <typeparam name="TFirst">Type of the first item in the pair.</typeparam>
        /// <typeparam name="TSecond">Type of the second item in the pair.</typeparam>
        /// <param name="first">Value for the first item in the pair.</param>
        /// <param name="second">Value for the second item in the pair.</param>
        /// <returns>An RPair<TFirst, TSecond> containing the values from the provided parameters.</returns>
        public static RPair<TFirst, TSecond> Create<TFirst, TSecond>(TFirst first, TSecond second)
        {
            // Lets the compiler infer both type arguments, e.g. RPair.Create(1, "a") yields
            // RPair<int, string>.
            return new RPair<TFirst, TSecond>(first, second);
        }

        /// <summary>
        /// Creates a RPair<TFirst, TSecond> from the provided <paramref name="keyAndValue"/>
        /// instance.
        /// </summary>
        /// <typeparam name="TFirst"></typeparam>
        /// <typeparam name="TSecond"></typeparam>
        /// <param name="keyAndValue">KeyValuePair to convert.</param>
        /// <returns>A new RPair<TFirst, TSecond> containing the values from <paramref name="keyAndValue"/>.
        /// </returns>
        public static RPair<TFirst, TSecond> Create<TFirst, TSecond>(KeyValuePair<TFirst, TSecond> keyAndValue)
        {
            return new RPair<TFirst, TSecond>(keyAndValue);
        }

        /// <summary>
        /// Converts the provided <paramref name="pair"/> instance to a new
        /// RPair<TFirst, TSecond>.
        /// </summary>
        /// <param name="pair">Pair to convert.</param>
        /// <returns>A new RPair<TFirst, TSecond> containing the values from <paramref name="pair"/>.</returns>
        public static RPair<TFirst, TSecond> Create<TFirst, TSecond>(Wintellect.PowerCollections.Pair<TFirst, TSecond> pair)
        {
            return new RPair<TFirst, TSecond>(pair);
        }

    }


    /// <summary>
    /// Partial specialization of RPair<TFirst, TSecond> such that the first and second values are unordered with
    /// respect to eachother. For instance new RUnorderedPair<int>(6, 5) will report a First value of 5 and a
    /// Second value of 6 as based the order defined by the default Comparer<int> for int values.<br/>
    /// Here is a list of default comparers from MSDN:
    /// <a href="http://msdn2.microsoft.com/en-us/library/system.collections.generic.comparer_members.aspx">Comparer<t> Members</a>
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    public class RUnorderedPair<T> : RPair<T, T>
    {
        /// <summary>
        /// Creates a new RUnorderedPair with the provided values. 
        /// If FirstComparer.Compare(first, second) > 0 then the element values will be 
        /// swapped such that the First element is not greater than the Second element,
        /// and may differ from the order presented in the parameters to the constructor. 
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        public RUnorderedPair(T first, T second)
        {
            // This runs after the implicit base constructor, which leaves both elements at their
            // defaults. The swap happens only when first is strictly greater, so (6, 5) becomes
            // First 5, Second 6, and equal values keep their given order. A non-comparable T
            // throws ArgumentException here directly; only CompareTo converts that to
            // NotSupportedException. The order is fixed once here, and a derived class using the
            // protected setters can undo it.
            if (FirstComparer.Compare(first, second) > 0)
            {
                First = second;
                Second = first;
            }
            else
            {
                First = first;
                Second = second;
            }
        }
    }
}
