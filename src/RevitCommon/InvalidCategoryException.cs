/*
 * Exception for an unusable BuiltInCategory that keeps the category value for callers to inspect.
 */
using System;
using Autodesk.Revit.DB;
using Common;
using NLog;

namespace RevitCommon
{
    /// <summary>
    /// 无效的族类别。
    /// </summary>
    [Serializable]
    public sealed class InvalidCategoryException : NaiveException
    {
        private readonly BuiltInCategory _category;

        /// <summary>
        /// The message is the enum name, so BuiltInCategory.OST_Walls gives the message
        /// "OST_Walls".
        /// </summary>
        public InvalidCategoryException(BuiltInCategory category) : base(category.ToString())
        {
            _category = category;
        }

        /// <summary>
        /// 族类别。
        /// </summary>
        public BuiltInCategory Category => _category;
    }
}
