/*
 * Treats two elements as the same when their integer ids match, and takes the hash from that id so
 * equal elements hash alike. One instance is created lazily on first access and shared through
 * Default.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace RevitCommon
{
    /// <summary>
    /// 比较两元素是否是同一个元素。
    /// </summary>
    public class SameElemComparer : IEqualityComparer<Element>
    {
        private static SameElemComparer _default;
        public static SameElemComparer Default
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _default ?? (_default = new SameElemComparer());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SameElemComparer() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(Element x, Element y)
        {
            // Only the integer id is checked, so elements from different documents with the same
            // id compare as equal.
            return x.Id.IntegerValue == y.Id.IntegerValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetHashCode(Element obj)
        {
            return obj.Id.IntegerValue.GetHashCode();
        }
    }
}
