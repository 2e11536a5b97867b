/*
 * Returns the position of the first element that a caller-supplied comparer finds equal to the
 * value, or -1 if none matches. For example, searching [a, b, b] for b returns 1.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace RevitCommon
{
    public static class ListExt
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int IndexOf<TSource>(this IList<TSource> source, TSource value, IEqualityComparer<TSource> comparer)
        {
            int index = -1;
            foreach (var item in source)
            {
                index++;
                if (comparer.Equals(item, value))
                {
                    return index;
                }
            }
            return -1;
        }
    }
}
