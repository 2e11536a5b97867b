/*
 * Narrows a Revit FilteredElementCollector by element class or by several categories, and turns
 * its results into typed sequences or lists. OfType builds on OfClass, so the class filter runs
 * inside Revit before the LINQ type check. The filter methods add to the collector they are given
 * and return that same collector, so calls can be chained before the results are read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace RevitCommon
{
    /// <summary>
    ///     FilteredElementCollector 类的扩展函数。
    /// </summary>
    public static class FilteredElementCollectorExt
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FilteredElementCollector OfClass<T>(
            this FilteredElementCollector collector) where T : Element
        {
            return collector.OfClass(typeof(T));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<T> OfType<T>(this FilteredElementCollector collector) where T : Element
        {
            // The class filter narrows the collector itself. Enumerable.OfType then yields each
            // match as T and silently drops any element that is not a T.
            return Enumerable.OfType<T>(collector.OfClass<T>());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<T> ToElements<T>(this FilteredElementCollector collector) where T : Element
        {
            if (collector == null)
            {
                throw new ArgumentNullException(nameof(collector));
            }

            // Cast throws InvalidCastException at the first element that is not a T, and ToList
            // copies the results into a new list.
            return collector.ToElements().Cast<T>().ToList();
        }

        /// <summary>
        ///     指定多类别过滤器。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FilteredElementCollector OfCategories(
            this FilteredElementCollector collector,
            ICollection<ElementId> categories)
        {
            Common.ArgumentHelperExtensions.AssertNotNull(collector, nameof(collector));
            Common.ArgumentHelperExtensions.AssertNotNullOrEmpty(categories, nameof(categories));

            return collector.WherePasses(new ElementMulticategoryFilter(categories));
        }

        /// <summary>
        ///     指定多类别过滤器。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FilteredElementCollector OfCategories(
            this FilteredElementCollector collector,
            ICollection<BuiltInCategory> categories)
        {
            Common.ArgumentHelperExtensions.AssertNotNull(collector, nameof(collector));
            Common.ArgumentHelperExtensions.AssertNotNullOrEmpty(categories, nameof(categories));

            return collector.WherePasses(new ElementMulticategoryFilter(categories));
        }
    }
}
