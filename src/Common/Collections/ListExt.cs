/*
 * Binary search and bulk edit helpers for IList<T>. The public BinarySearch overloads check their
 * arguments and then call one of two private workers. One worker compares elements directly, and
 * the other compares keys produced by a selector. Both return the index of a match, or the bitwise
 * complement of the insertion point when there is none. InsertRange inserts a sequence in order at
 * a position, and RemoveAll deletes matching items and returns how many it removed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Common.Collections
{
    public static class ListExt
    {

        #region BinarySearch

        /// <summary>
        /// 采用折中算法进行二分查找在一个已经排序的列表中
        /// 返回找到的该值的索引或者如果没有找到返回一个反位表明小于集合中的值
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int BinarySearch<T>(this IList<T> list, T value)
        {
            list.AssertNotNull("list");

            // Searches the whole list. A null comparer is replaced with the default one inside the
            // worker.
            return list.BinarySearchDo(0, list.Count, value, null);
        }

        /// <summary>
        /// 采用折中算法进行二分查找在一个已经排序的区间中
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int BinarySearch<T>(this IList<T> list, T value, IComparer<T> comparer)
        {
            list.AssertNotNull("list");

            return list.BinarySearchDo(0, list.Count, value, comparer);
        }

        /// <summary>
        /// 采用折中算法进行二分查找在一个已经排序的区间中
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int BinarySearch<T>(this IList<T> list, int index, int length, T value)
        {
            list.AssertNotNull("list");

            if (index < 0) throw ExceptionHelper.ArgumentNegative("index", index);
            if (length < 0) throw ExceptionHelper.ArgumentNegative("length", length);
            // With index and length non-negative, the range may end exactly at Count but not
            // beyond it.
            if (index + length > list.Count) throw ExceptionHelper.InvalidOffsetLength();

            return list.BinarySearchDo(index, length, value, null);
        }

        /// <summary>
        /// 采用折中算法进行二分查找在一个已经排序的区间中
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int BinarySearch<T>(this IList<T> list, int index, int length, T value, IComparer<T> comparer)
        {
            list.AssertNotNull("list");

            if (index < 0) throw ExceptionHelper.ArgumentNegative("index", index);
            if (length < 0) throw ExceptionHelper.ArgumentNegative("length", length);
            if (index + length > list.Count) throw ExceptionHelper.InvalidOffsetLength();

            return list.BinarySearchDo(index, length, value, comparer);
        }

        private static int BinarySearchDo<T>(this IList<T> list, int index, int length, T value, IComparer<T> comparer)
        {
            // A null comparer means the default ordering of T, so the list must be sorted by that
            // ordering.
            if (comparer == null) comparer = Comparer<T>.Default;

            try
            {
                int head = index;
                // Tail is inclusive. When length is 0, tail is index - 1, the loop never runs, and
                // the result is ~index.
                int tail = index + length - 1;

                while (head <= tail)
                {
                    // Adding half the distance to head keeps mid in range without forming head +
                    // tail, which could overflow for large indices.
                    int mid = head + ((tail - head) >> 1);

                    int result = comparer.Compare(list[mid], value);

                    // If equal items repeat, the one probed first is returned, which is not
                    // necessarily the first of them.
                    if (result == 0) return mid;

                    if (result < 0)
                    {
                        head = mid + 1;
                    }
                    else
                    {
                        tail = mid - 1;
                    }
                }
                // Example: searching for 4 in [1,3,5] moves head to 2 and tail to 1, so the result
                // is ~2 = -3. Applying ~ to the result gives 2, the index where 4 would be
                // inserted.
                return ~head;
            }
            catch (Exception ex)
            {
                // Exceptions from the indexer or from the comparer are both caught here, because
                // they occur inside the try.
                throw ExceptionHelper.CollectionItemCompareFailed(ex);
            }
        }


        /// <summary>
        /// 采用折中算法进行二分查找在一个已经排序的列表中
        /// 返回找到的该值的索引或者如果没有找到返回一个反位表明小于集合中的值
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int BinarySearch<TElement, TKey>(this IList<TElement> list, TKey value, Func<TElement, TKey> keySelector)
        {
            // In this family the value is a key, not an element. The list must be sorted by
            // keySelector's result under the comparer used.
            list.AssertNotNull("list");
            keySelector.AssertNotNull("keySelector");

            return list.BinarySearchDo(0, list.Count, value, keySelector, null);
        }

        /// <summary>
        /// 采用折中算法进行二分查找在一个已经排序的区间中
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int BinarySearch<TElement, TKey>(this IList<TElement> list, TKey value, Func<TElement, TKey> keySelector, IComparer<TKey> comparer)
        {
            list.AssertNotNull("list");
            keySelector.AssertNotNull("keySelector");

            return list.BinarySearchDo(0, list.Count, value, keySelector, comparer);
        }

        /// <summary>
        /// 采用折中算法进行二分查找在一个已经排序的区间中
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int BinarySearch<TElement, TKey>(this IList<TElement> list, int index, int length, TKey value, Func<TElement, TKey> keySelector)
        {
            list.AssertNotNull("list");
            keySelector.AssertNotNull("keySelector");

            if (index < 0) throw ExceptionHelper.ArgumentNegative("index", index);
            if (length < 0) throw ExceptionHelper.ArgumentNegative("length", length);
            if (index + length > list.Count) throw ExceptionHelper.InvalidOffsetLength();

            return list.BinarySearchDo(index, length, value, keySelector, null);
        }

        /// <summary>
        /// 采用折中算法进行二分查找在一个已经排序的区间中
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int BinarySearch<TElement, TKey>(this IList<TElement> list, int index, int length, TKey value, Func<TElement, TKey> keySelector, IComparer<TKey> comparer)
        {
            list.AssertNotNull("list");
            keySelector.AssertNotNull("keySelector");

            if (index < 0) throw ExceptionHelper.ArgumentNegative("index", index);
            if (length < 0) throw ExceptionHelper.ArgumentNegative("length", length);
            if (index + length > list.Count) throw ExceptionHelper.InvalidOffsetLength();

            return list.BinarySearchDo(index, length, value, keySelector, comparer);
        }

        private static int BinarySearchDo<T0, T1>(this IList<T0> list, int index, int length, T1 value, Func<T0, T1> keySelector, IComparer<T1> comparer)
        {
            // Same null-comparer rule as the element worker, applied to the key type.
            if (comparer == null) comparer = Comparer<T1>.Default;

            try
            {
                int head = index;
                int tail = index + length - 1;

                while (head <= tail)
                {
                    int mid = head + ((tail - head) >> 1);

                    // The selector runs on each probed element. Exceptions it throws are also
                    // caught and wrapped below.
                    int result = comparer.Compare(keySelector(list[mid]), value);

                    if (result == 0) return mid;

                    if (result < 0)
                    {
                        head = mid + 1;
                    }
                    else
                    {
                        tail = mid - 1;
                    }
                }
                // Same complement convention as the element search: negative means not found, and
                // ~result is the insertion point.
                return ~head;
            }
            catch (Exception ex)
            {
                throw ExceptionHelper.CollectionItemCompareFailed(ex);
            }
        }

        #endregion

        #region Collection Methods

        /// <summary>
        /// 将一个集合插入到list的index位置上
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InsertRange<T>(this IList<T> list, int index, IEnumerable<T> collection)
        {
            list.AssertNotNull("list");
            collection.AssertNotNull("collection");

            if (index < 0) throw ExceptionHelper.ArgumentNegative("index", index);
            // An index equal to Count is accepted, so a range can be appended at the end with
            // this method, including into an empty list.
            if (index > list.Count) throw ExceptionHelper.ArgumentOutOfRange("index", index);

            // Incrementing index after each insert keeps the collection's order. Inserting [x,y]
            // at 1 into [a,b] gives [a,x,y,b].
            foreach (var item in collection) list.Insert(index++, item);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int RemoveAll<TSource>(this IList<TSource> source, Predicate<TSource> match)
        {
            // Matching indices are all collected before anything is removed, so the predicate sees
            // each item at its original position.
            Stack<int> removeIndexs = new Stack<int>();
            for (int i = 0; i < source.Count; i++)
            {
                TSource item = source[i];
                if (match(item))
                {
                    removeIndexs.Push(i);
                }
            }

            int count = removeIndexs.Count;
            // The stack pops the highest index first, so removing it does not shift the indices
            // still waiting. For [a,b,c] matching a and c, it pushes 0 and 2, then removes at 2
            // and then at 0.
            while (removeIndexs.Count > 0)
            {
                int index = removeIndexs.Pop();
                source.RemoveAt(index);
            }

            // Count was taken before the loop emptied the stack, so it is the number of removed
            // items.
            return count;
        }
        #endregion
    }
}
