/*
 * Works on Revit parameter filter elements. It lists a filter's categories as BuiltInCategory
 * values, and it writes a filter to an XML file by first turning it into a
 * ParameterFilterElementModel and then passing that model to FilterIO.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace RevitCommon
{
    /// <summary>
    ///     ParameterFilterElement 类的扩展函数。
    /// </summary>
    public static class ParameterFilterElementExt
    {
        /// <summary>
        ///     获取过滤器所包含的类别列表。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ICollection<BuiltInCategory> GetBuiltInCategories(
            this ParameterFilterElement filter)
        {
            Common.ArgumentHelperExtensions.AssertNotNull(filter, nameof(filter));

            ICollection<ElementId> categories = filter.GetCategories();
            // Each category id's integer value is cast straight to the enum. If GetCategories
            // returns null, the method returns null instead of a list.
            return categories?.Select(i => (BuiltInCategory) i.IntegerValue).ToList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Export(this ParameterFilterElement filter, string path)
        {
            Common.ArgumentHelperExtensions.AssertNotNull(filter, nameof(filter));
            Common.ArgumentHelperExtensions.AssertNotNull(path, nameof(path));

            var model = ParameterFilterElementModel.FromParameterFilterElement(filter);
            FilterIO.SaveFilterModelXml(model, path);
        }
    }
}
