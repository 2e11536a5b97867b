/*
 * Maps built-in categories to fixed names and back, using a comma-separated table read from a
 * UTF-8 file when the class is first used. Each row builds one CategoryShort that is stored in a
 * list and in two dictionaries, one keyed by enum value and one by name, so lookups in both
 * directions are single dictionary hits. GetName returns null for an unknown category, and
 * GetBuiltInCategory returns INVALID for an unknown name.
 */
using Autodesk.Revit.DB;
using Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace RevitCommon
{
    /// <summary>
    /// 根据类别生成类别名，以及从类别名生成类别。
    /// </summary>
    /// <remarks>我总是对 <see cref="Category.Name"/> 的本地化很难接受，这直接导致我要创建这个类。</remarks>
    public static class CategoryParser
    {
        #region 私有成员
        /// <summary>
        /// 存储基本类别和类别简要信息的集合。
        /// </summary>
        private static readonly Dictionary<BuiltInCategory, CategoryShort> BuiltInCategoryShorts = new Dictionary<BuiltInCategory, CategoryShort>();

        /// <summary>
        /// 存储类别名和类别简要信息的集合。
        /// </summary>
        private static readonly Dictionary<string, CategoryShort> CategoryInfos = new Dictionary<string, CategoryShort>();

        /// <summary>
        /// 存储从配置文件读取的类别简要信息。
        /// </summary>
        private static readonly List<CategoryShort> CategoryShorts = new List<CategoryShort>();
        #endregion

        #region 构造

        /// <summary>
        /// Loading runs in the static constructor, so a missing file, a bad row or a duplicate key
        /// surfaces as a TypeInitializationException on first use, and the class stays unusable
        /// afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static CategoryParser() => Load();

        /// <summary>
        /// 从程序配置文件读取基本类别和类别简要信息的集合。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void Load()
        {
            string fileName = AppContext.AppPathUtils.GetCategoryFile();
            var lines = File.ReadAllLines(fileName, Encoding.UTF8);

            foreach (var line in lines)
            {
                // Blank lines are skipped, so the file may contain empty separator lines or a
                // trailing newline.
                if (line.IsNullOrWhiteSpace()) continue;

                var items = line.Split(',');
                // Each row must have exactly the enum name, the display name and the category
                // type; one malformed row rejects the whole file.
                if (items.Length != 3) throw new InvalidDataException("类别配置文件不是 3 列。");

                var shortCat = new CategoryShort();
                // Enum.Parse is case-sensitive here and throws on a name that is not a member of
                // BuiltInCategory.
                shortCat.BuiltInCategory = (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), items[0]);
                shortCat.Name = items[1];
                shortCat.CategoryType = (CategoryType)Enum.Parse(typeof(CategoryType), items[2]);

                CategoryShorts.Add(shortCat);
                // Dictionary.Add throws on a repeated key, so each enum value and each name may
                // appear in at most one row.
                BuiltInCategoryShorts.Add(shortCat.BuiltInCategory, shortCat);
                CategoryInfos.Add(shortCat.Name, shortCat);
            }
        }
        #endregion

        /// <summary>
        /// 返回参数 <paramref name="bic"/> 的类别名称。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetName(BuiltInCategory bic)
        {
            bool ok = BuiltInCategoryShorts.TryGetValue(bic, out CategoryShort cs);
            // The TryGetValue result is not needed: on a miss cs is null, so the null-conditional
            // yields null.
            return cs?.Name;
        }

        /// <summary>
        /// 返回参数 <paramref name="name"/> 代表的 <see cref="BuiltInCategory"/> 类型的值。如果找不到，则返回 <see cref="BuiltInCategory.INVALID"/>。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BuiltInCategory GetBuiltInCategory(string name)
        {
            // Null and empty names both raise ArgumentNullException instead of returning INVALID.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            // Matching uses the default string comparer, so name lookups are case-sensitive.
            bool ok = CategoryInfos.TryGetValue(name, out var cs);

            return ok ? cs.BuiltInCategory : BuiltInCategory.INVALID;
        }
    }
}
