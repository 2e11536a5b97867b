/*
 * Lists the categories a parameter filter applies to as BuiltInCategory values. Each category id's
 * integer value is cast to the enum.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
    public static class ParameterFilterElementUtils
    {
        public static ICollection<BuiltInCategory> GetBuiltInCategories(ParameterFilterElement filter)
        {
            filter.AssertNotNull("filter");

            var categories = filter.GetCategories();
            // The null-conditional operator makes the method return null rather than an empty list
            // when GetCategories gives null.
            return categories
                ?.Select(x => (BuiltInCategory) x.IntegerValue)
                .ToList();
        }
    }
}
