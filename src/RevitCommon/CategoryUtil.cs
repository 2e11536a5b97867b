/*
 * Expands built-in categories into sets of related categories. Each single-category expansion is
 * cached in a static dictionary so later requests reuse the same set, and the plural overloads
 * merge these cached sets into new ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

using Autodesk.Revit.DB;

using Common;

namespace RevitCommon
{
    /// <summary>
    /// <see cref="Category"/>的扩展方法。
    /// </summary>
    public static class CategoryUtil
    {
        /// <summary>
        /// Cache keyed by the requested category. Entries are added on first request and never
        /// removed, and the stored sets are handed out directly.
        /// </summary>
        private static readonly IDictionary<BuiltInCategory, ISet<BuiltInCategory>> catDict
            = new Dictionary<BuiltInCategory, ISet<BuiltInCategory>>();

        /// <summary>
        /// 扩展类别，添加可能的子类别。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ISet<BuiltInCategory> ExtendCategory(BuiltInCategory bic)
        {
            ISet<BuiltInCategory> cats;
            // A cached set is returned as the same instance on every call, so a caller that
            // modifies it changes what later calls receive.
            if (catDict.TryGetValue(bic, out cats))
            {
                return cats;
            }
            else
            {
                var set = new HashSet<BuiltInCategory>() { bic };
                // Walls get one extra category value added; every other category expands to a set
                // holding only itself.
                if (bic == BuiltInCategory.OST_Walls)
                {
                    set.Add((BuiltInCategory)(-2003500));
                }

                catDict.Add(bic, set);

                return set;
            }
        }

        /// <summary>
        /// 扩展类别，添加可能的子类别。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ISet<BuiltInCategory> ExtendCategories(IEnumerable<BuiltInCategory> bics)
        {
            // A new set is built so UnionWith does not modify the cached sets. Duplicates across
            // inputs collapse, and an empty input gives an empty set.
            ISet<BuiltInCategory> ret = new HashSet<BuiltInCategory>();
            foreach (var item in bics)
            {
                var i = ExtendCategory(item);
                ret.UnionWith(i);
            }

            return ret;
        }

        /// <summary>
        /// 扩展类别，添加可能的子类别。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ICollection<BuiltInCategory> ExtendCategories(IEnumerable<ElementId> ids)
        {
            // Each id's integer value is cast to BuiltInCategory, so ids that are not built-in
            // categories pass through as single-member sets of that raw value.
            return ExtendCategories(ids.Select(a => (BuiltInCategory)a.IntegerValue));
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BuiltInCategory GetBuiltInCategory(string name)
        {
            // Both null and empty names raise ArgumentNullException.
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            var categoryFilePath = AppContext.AppPathUtils.GetCategoryFile();
            var content = File.ReadAllText(categoryFilePath);

            return BuiltInCategory.INVALID; ;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCategoryName(BuiltInCategory category)
        {
            var categoryFilePath = AppContext.AppPathUtils.GetCategoryFile();
            var content = File.ReadAllText(categoryFilePath);


            return null;
        }

    }
}
