using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Common
{
    /// <summary>
    /// Extension helpers over sequences: emptiness tests and running an action on each item.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// True when the sequence is null or yields no item; only the first item is requested.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsEmpty<T>(this IEnumerable<T> source)
        {
            if (source == null) return true;
            if (source is ICollection<T> collection) return collection.Count == 0;
            using (var enumerator = source.GetEnumerator())
                return !enumerator.MoveNext();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsNotEmpty<T>(this IEnumerable<T> source)
        {
            return !source.IsEmpty();
        }

        /// <summary>
        /// Calls <paramref name="action"/> on each item in order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            source.AssertNotNull("source");
            action.AssertNotNull("action");

            foreach (var item in source)
                action(item);
        }
    }
}
