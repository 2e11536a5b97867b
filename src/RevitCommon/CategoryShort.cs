/*
 * Holds one row of the category table: the built-in category, its name and its category type.
 * CategoryParser sets these while loading and shares the same instance across its list and both
 * lookup dictionaries.
 */
using System.Runtime.CompilerServices;

namespace RevitCommon
{
    /// <summary>
    /// 类别信息结构。
    /// </summary>
    internal class CategoryShort
    {
        #region Public Properties
        /// <summary>
        /// 获取类别枚举值。
        /// </summary>
        public Autodesk.Revit.DB.BuiltInCategory BuiltInCategory
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// 获取类别名。
        /// </summary>
        public string Name
        {
            // Name is the key for reverse lookups, so it must be unique across all rows.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// 获取类别类型。
        /// </summary>
        public Autodesk.Revit.DB.CategoryType CategoryType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        #endregion
    }
}
