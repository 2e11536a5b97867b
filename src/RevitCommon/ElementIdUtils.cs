/*
 * Helpers for Revit ElementId: validity checks where null counts as invalid, value comparisons of
 * single ids and of id collections, removal of an element from a list by id, and turning a
 * possibly null id into its integer. IsValid is built on IsInvalid, and both comparisons match ids
 * by IntegerValue rather than by reference.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;
using static Common.ArgumentHelperExtensions;

namespace RevitCommon
{
    [SuppressMessage("ReSharper", "TooManyArguments", Justification="")]
    [SuppressMessage("ReSharper",  "ClassWithVirtualMembersNeverInherited.Global", Justification="")]
    [SuppressMessage("ReSharper",  "UnauthorizedAccess.Global", Justification="")]
    public static class ElementIdUtils
    {
        #region Compare

        /// <summary>
        /// 检查ElementId是否invalid(null or InvalidElementId)
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsInvalid(this ElementId id)
        {
            // Null is treated the same as InvalidElementId, so callers need no separate null
            // check.
            return id == null || ElementId.InvalidElementId == id;
        }

        /// <summary>
        /// 比较2个ElementId的值(Id整数值)是否相等.
        /// 两个都为null时视为相等, 只有一个为null时视为不相等.
        /// </summary>
        /// <param name="id1"></param>
        /// <param name="id2"></param>
        /// <returns>true: (id1.IntegerValue == id2.IntegerValue)</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool Equals(ElementId id1, ElementId id2)
        {
            if (id1 == null || id2 == null)
            {
                if (id1 == null && id2 == null)
                {
                    return true; // both null
                }

                return false;
            }

            // Comparing IntegerValue makes two separate ElementId objects with the same number
            // compare equal.
            return id1.IntegerValue == id2.IntegerValue;
        }

        /// <summary>
        /// 检查ElementId是否valid(not null and not InvalidElementId)
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsValid(this ElementId id)
        {
            return !IsInvalid(id);
        }
        
        /// <summary>
        /// Comparison of two sets of Revit elements. 比较两个Element集合的成员ElementId是否完全相同.
        /// </summary>
        /// <param name="set1"></param>
        /// <param name="set2"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetsEquals(IEnumerable<ElementId> set1, IEnumerable<ElementId> set2)
        {
            set1.AssertNotNull(nameof(set1));
            set2.AssertNotNull(nameof(set2));

            // Both inputs are copied into lists so matched entries can be removed without touching
            // the caller's collections.
            var a = new List<ElementId>(set1);
            var b = new List<ElementId>(set2);
            int na = a.Count;
            int nb = b.Count;
            // Collections of different sizes return false at once.
            if (na == nb)
            {
              // Each id in a is paired with at most one remaining id in b of the same
              // IntegerValue, and both are removed, so duplicates must occur equally often on each
              // side. Example: {1,1,2} against {1,2,2}. The 2 pairs with a 2, then one 1 pairs
              // with the 1. The last 1 finds only a 2 left, so each list keeps one entry and the
              // result is false.
              for (int i = na - 1; i >= 0; i--)
              {
                for (int j = b.Count - 1; j >= 0; j--)
                {
                  if (a[i].IntegerValue == b[j].IntegerValue)
                  {
                    a.Remove(a[i]);
                    b.Remove(b[j]);
                    break;
                  }
                }
              }
              // True only when every entry on both sides found a partner.
              if (a.Count == 0 & b.Count == 0)
              {
                return true; 
              }
              else
              {
                return false;
              }
            }
            return false; 
        }
        
        #endregion Compare

        #region Misc

        /// <summary>
        /// 根据Id, 删除元素集合中的元素.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool RemoveById(IList<Element> source, ElementId id)
        {
            source.AssertNotNull(nameof(source));
            // Source must be non-null and id must be non-null and valid before searching.
            id.AssertNotNullAndValid(nameof(id));
            if (source.Any())
            {
                // Looping over a ToList copy lets source be changed inside the loop. Only the
                // first element whose Id matches is removed before returning.
                foreach (var elem in source.ToList())
                {
                    if (elem.Id == id)
                    {
                        source.Remove(elem);
                        return true;
                    }
                }

                return false;
            }

            return false;
        }
        
        /// <summary>
        /// Get the integer value for an ElementId.
        /// The integer value of an invalid ElementId is -1.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetIdValue(ElementId id)
        {
            if (id == null)
            {
                // A null id is replaced by InvalidElementId, so the result is that id's integer
                // value instead of a null dereference.
                id = ElementId.InvalidElementId;
            }

            return id.IntegerValue;
        }

        #endregion Misc
    }
}
