/*
 * Condition contract: a list of built-in categories plus a criterion, with separate category and
 * criterion checks alongside IsMatch and Clone.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Autodesk.Revit.DB;

namespace Detection
{
    [XmlInclude(typeof(ConditionBase))]
    public interface ICondition
    {
        /// <summary>
        /// XmlArray writes the list under the element name Categories instead of the property name.
        /// </summary>
        [XmlArray("Categories")]
        List<BuiltInCategory> BuiltInCategoryList { get; }

        ICriterion Criterion { get; set; }

        /// <summary>
        ///     是否符合类别
        /// </summary>
        /// <param name="elem"></param>
        bool IsMatchCategories(Element elem);

        /// <summary>
        ///     是否符合标准
        /// </summary>
        /// <param name="elem"></param>
        bool IsMatchCriterion(Element elem);

        bool IsMatch(Element elem);

        ICondition Clone();
    }
}
