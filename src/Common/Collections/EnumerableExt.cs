/*
 * Extension methods that answer questions about sequences, such as which elements repeat, whether
 * any do, where a predicate first or last matches, which element has the smallest or largest key,
 * and which runtime types occur. There are also helpers that build hash sets. The min/max methods
 * read the sequence once for a seed element and again in their loop, so the source must give the
 * same items each time it is enumerated. On an empty source they return default(TSource).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Wintellect.PowerCollections;

namespace Common.Collections
{
    public static class EnumerableExt
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<TSource> RandomOrder<TSource>(
            this IEnumerable<TSource> source)
        {
            source.AssertNotNull("source");

            // ToArray reads the whole sequence before anything else happens, so a source that
            // never ends never returns here.
            return source.ToArray().Random();
        }

        /// <summary>
        /// A null comparer makes the Dictionary use the default equality comparer for TSource.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<TSource> Iterative<TSource>(
           this IEnumerable<TSource> source)
        { return Iterative(source, null); }

        /// <summary>
        /// Yields each element that occurs at least twice, once, at the point of its second
        /// occurrence.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<TSource> Iterative<TSource>(
            this IEnumerable<TSource> source, IEqualityComparer<TSource> comparer)
        {
            // This is an iterator method, so this check and all other work run only when
            // enumeration starts, not when the method is called.
            source.AssertNotNull("source");

            // Value true means the element has been seen once and not yet yielded, and false means
            // it has already been yielded. Null elements cannot be Dictionary keys and make this
            // throw.
            var distinct = new Dictionary<TSource, bool>(comparer);
            foreach (var element in source)
            {
                bool flag;
                // Example: A,B,A,A,B adds A and B as true, yields A on its second occurrence and
                // marks it false, skips the fourth A, then yields B. Elements seen only once are
                // never yielded.
                if (distinct.TryGetValue(element, out flag))
                {
                    if (!flag) continue;
                    yield return element;
                    distinct[element] = false;
                }
                else
                    distinct.Add(element, true);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsDistinct<TSource>(this IEnumerable<TSource> source)
        {
            source.AssertNotNull("source");

            var items = new HashSet<TSource>();
            // HashSet.Add returns false for an item already present, and All stops at the first
            // false. For 1,2,1 the scan ends at the third item. An empty source gives true.
            return source.All(items.Add);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsDistinct<TSource>(this IEnumerable<TSource> source, IEqualityComparer<TSource> comparer)
        {
            source.AssertNotNull("source");

            var items = new HashSet<TSource>(comparer);
            return source.All(items.Add);
        }

        /// <summary>
        /// Returns the zero-based position of the first match and stops reading there, or -1 when
        /// nothing matches or the source is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int FirstIndex<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            source.AssertNotNull("source");
            predicate.AssertNotNull("predicate");

            int index = 0;
            foreach (var item in source)
            {
                if (predicate(item)) return index;
                index++;
            }
            return -1;
        }

        /// <summary>
        /// Unlike FirstIndex, this reads the whole sequence, because a later match overwrites the
        /// stored position.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int LastIndex<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            source.AssertNotNull("source");
            predicate.AssertNotNull("predicate");

            int last = -1;
            int index = 0;
            foreach (var item in source)
            {
                if (predicate(item)) last = index;
                index++;
            }
            return last;
        }

        /// <summary>
        /// Determines whether a sequence contains no items.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsEmpty(this IEnumerable source)
        {
            // A null sequence counts as empty here instead of failing.
            if (source == null) return true;
            // Only the first MoveNext is made, so at most one element is produced.
            return !source.GetEnumerator().MoveNext();
        }

        /// <summary>
        /// return min
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer)
        {
            source.AssertNotNull("source");
            selector.AssertNotNull("selector");
            comparer.AssertNotNull("comparer");
            // The first element seeds the result, and the selector is called on it even for an
            // empty source, where it receives default(TSource). The loop then compares that
            // element with itself again.
            TSource first = source.FirstOrDefault();
            TKey firstKey = selector(first);
            foreach (var item in source)
            {
                var key = selector(item);
                // The strict less-than keeps the earliest element among those with equal smallest
                // keys.
                if (comparer.Compare(key, firstKey) < 0)
                {
                    first = item;
                    firstKey = key;
                }
            }
            return first;
        }

        /// <summary>
        /// return max
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
        {
            source.AssertNotNull("source");
            selector.AssertNotNull("selector");

            // Passes the default comparer for TKey to the selector-and-comparer overload.
            return MaxBy(source, selector, Comparer<TKey>.Default);
        }

        /// <summary>
        /// return max
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TSource MaxBy<TSource>(this IEnumerable<TSource> source, IComparer<TSource> comparer)
        {
            source.AssertNotNull("source");
            comparer.AssertNotNull("comparer");

            TSource first = source.FirstOrDefault();
            foreach (var item in source)
            {
                // Strict greater-than, so on ties the earliest of the largest elements is kept.
                if (comparer.Compare(item, first) > 0) first = item;
            }
            return first;
        }

        /// <summary>
        /// 找出最大元素，使用compareKeyer的值进行比较
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer)
        {
            source.AssertNotNull("source");
            selector.AssertNotNull("selector");
            comparer.AssertNotNull("comparer");

            TSource first = source.FirstOrDefault();
            TKey firstKey = selector(first);
            foreach (var item in source)
            {
                var key = selector(item);
                // Strict greater-than, so if keys repeat the earliest element with the largest key
                // is returned.
                if (comparer.Compare(key, firstKey) > 0)
                {
                    first = item;
                    firstKey = key;
                }
            }
            return first;
        }

        /// <summary>
        /// 返回最小和最大元素
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RPair<TSource, TSource> MinMaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
        {
            // Uses the default comparer for TKey and relies on the overload below for the scan.
            return source.MinMaxBy(selector, Comparer<TKey>.Default);
        }


        /// <summary>
        /// 返回最小和最大元素
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RPair<TSource, TSource> MinMaxBy<TSource>(this IEnumerable<TSource> source, IComparer<TSource> comparer)
        {
            // Both slots start with the first element, which is read twice here and once more by
            // the loop.
            Pair<TSource, TSource> pair = new Pair<TSource, TSource>(source.FirstOrDefault(), source.FirstOrDefault());
            foreach (var item in source)
            {
                // The min and max tests are independent, so a single element can update both. Ties
                // keep the earliest element on each side.
                if (comparer.Compare(item, pair.First) < 0)
                {
                    pair.First = item;
                }

                if (comparer.Compare(item, pair.Second) > 0)
                {
                    pair.Second = item;
                }
            }
            return RPair.Create(pair);
        }

        /// <summary>
        /// 返回最小和最大元素，使用compareKeyer的值进行比较
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RPair<TSource, TSource> MinMaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer)
        {
            // The selector runs once for each seed and again on the first element inside the loop.
            // For an empty source it receives default(TSource).
            Pair<TSource, TSource> pair = new Pair<TSource, TSource>(source.FirstOrDefault(), source.FirstOrDefault());
            TKey firstMinKey = selector(pair.First);
            TKey firstMaxKey = selector(pair.Second);
            foreach (var item in source)
            {
                var key = selector(item);
                // Example: keys 3,1,5,1,5 give the second element as min and the third as max,
                // because repeated keys do not replace a stored element.
                if (comparer.Compare(key, firstMinKey) < 0)
                {
                    pair.First = item;
                    firstMinKey = key;
                }
                if (comparer.Compare(key, firstMaxKey) > 0)
                {
                    pair.Second = item;
                    firstMaxKey = key;
                }
            }
            return RPair.Create(pair);
        }

        /// <summary>
        /// Creates a System.Collections.Generic.HashSet`1 from an System.Collections.Generic.IEnumerable`1 according to a specified key
        /// selector function and key comparer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static HashSet<TResult> ToHashSet<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector, IEqualityComparer<TResult> comparer)
        {
            // Elements whose projected keys are equal under the comparer fall into one set entry.
            return new HashSet<TResult>(source.Select(selector), comparer);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static HashSet<TResult> ToHashSet<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector)
        {
            return new HashSet<TResult>(source.Select(selector));
        }

        /// <summary>
        /// There is no this modifier, so this is called as a plain static method and not as an
        /// extension.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static HashSet<TSource> ToHashSet<TSource>(IEnumerable<TSource> source)
        {
            return new HashSet<TSource>(source);
        }

        /// <summary>
        /// Collects the distinct runtime types of the items, not their declared type. A null item
        /// throws when GetType is called on it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ISet<Type> GetTypes(this IEnumerable source)
        {
            var types = new HashSet<Type>();
            foreach (var item in source)
            {
                var type = item.GetType();
                types.Add(type);
            }
            return types;
        }

    }
}
