// Stand-in for the host's Autodesk.Revit.DB.FilterableValueProvider and ParameterValueProvider (RevitAPI):
// reads a parameter of an element for a filter rule.
namespace Autodesk.Revit.DB
{
    public abstract class FilterableValueProvider : APIObject
    {
        internal FilterableValueProvider()
        {
        }
    }

    public class ParameterValueProvider : FilterableValueProvider
    {
        public ParameterValueProvider(ElementId parameter)
        {
            Parameter = parameter ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(parameter));
        }

        public ElementId Parameter { get; set; }

        /// <summary>The element's built-in parameter of the provider's id (the model holds no parameter
        /// elements, by which other parameters are named), else its type's (filters see type parameters
        /// of instances too), or null.</summary>
        internal Parameter GetParameter(Element element)
        {
            if (Parameter.IntegerValue >= 0)
            {
                return null;
            }
            var id = (BuiltInParameter)Parameter.IntegerValue;
            return element.get_Parameter(id) ?? element.Document?.GetElement(element.GetTypeId())?.get_Parameter(id);
        }
    }
}
