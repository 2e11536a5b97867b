/*
 * Classifies Revit categories and turns a category's element id into a BuiltInCategory value. Both
 * methods assert that the category is not null before reading it.
 */
using Autodesk.Revit.DB;
using Common;
using NLog;

namespace RevitCommon
{
    /// <summary>
    /// <see cref="Category"/>的扩展。
    /// </summary>
    public static class CategoryExt
    {
        /// <summary>
        /// 是否是物理构件的类型。
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public static bool IsPhysical(this Category category)
        {
            category.AssertNotNull(nameof(category));

            // Annotation and analytical categories fail here, as do model categories that cannot
            // take subcategories.
            if (category.CategoryType != CategoryType.Model || !category.CanAddSubcategory)
            {
                return false;
            }

            // The cast never fails. An id that matches no BuiltInCategory member simply produces
            // an undefined enum value.
            BuiltInCategory builtInCategory = (BuiltInCategory)category.Id.IntegerValue;
            // This category is rejected even though it passed the model and subcategory checks.
            if (builtInCategory == BuiltInCategory.OST_MEPSpaceOverheadLines) // 【未知】缺少文档。
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取系统族。
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public static BuiltInCategory GetBuiltInCategory(this Category category)
        {
            category.AssertNotNull(nameof(category));

            return (BuiltInCategory)category.Id.IntegerValue;
        }
    }
}
