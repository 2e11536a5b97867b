/*
 * Narrows a filtered element collector to elements in any of several categories. The categories
 * can be given either as element ids or as built-in category values.
 */
using Autodesk.Revit.DB;
using Common;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace RevitCommon
{
    /// <summary> FilteredElementCollector 的扩展方法存储类。 </summary>
    public static class FilteredElementCollectorExtensions
    {
        /// <summary> 由指定的类别编号筛选元素。 </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FilteredElementCollector OfCategories(FilteredElementCollector collector, ICollection<ElementId> categories)
        {
            // Neither overload has the this modifier, so both are called as
            // FilteredElementCollectorExtensions.OfCategories(collector, categories). A null
            // collector, or a null or empty category list, is rejected before the multi-category
            // filter is applied.
            collector.AssertNotNull(nameof(collector));
            categories.AssertNotNullOrEmpty(nameof(categories));

            return collector.WherePasses(new ElementMulticategoryFilter(categories));
        }

        /// <summary> 由指定的类别枚举筛选元素。 </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FilteredElementCollector OfCategories(FilteredElementCollector collector, ICollection<BuiltInCategory> categories)
        {
            collector.AssertNotNull(nameof(collector));
            categories.AssertNotNullOrEmpty(nameof(categories));

            return collector.WherePasses(new ElementMulticategoryFilter(categories));
        }
    }
}
