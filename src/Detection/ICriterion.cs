/*
 * Element predicate with cloning; XmlInclude names its two implementations for XML serialization.
 */
using System.Xml.Serialization;
using Autodesk.Revit.DB;

namespace Detection
{
    [XmlInclude(typeof(ValueCriterion))]
    [XmlInclude(typeof(PipingCriterion))]
    public interface ICriterion
    {
        bool IsMatch(Element elem);

        ICriterion Clone();
    }
}
