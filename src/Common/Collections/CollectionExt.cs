using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Common.Collections
{
    /// <summary>
    /// Extension helpers over collections: adding and removing several items at once.
    /// </summary>
    public static class CollectionExt
    {
        /// <summary>
        /// Adds each item of <paramref name="items"/> in order; a set keeps only the new ones.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddRange<T>(this ICollection<T> source, IEnumerable<T> items)
        {
            source.AssertNotNull("source");
            items.AssertNotNull("items");

            foreach (var item in items)
                source.Add(item);
        }

        /// <summary>
        /// Removes each item of <paramref name="items"/> and returns how many were removed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int RemoveRange<T>(this ICollection<T> source, IEnumerable<T> items)
        {
            source.AssertNotNull("source");
            items.AssertNotNull("items");

            // The items are copied first, so removing from the source itself is safe.
            int count = 0;
            foreach (var item in new List<T>(items))
            {
                if (source.Remove(item)) count++;
            }
            return count;
        }
    }
}
