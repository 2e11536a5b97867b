// Stand-in for the host's Autodesk.Revit.DB.FilterRule and FilterValueRule (RevitAPI): a test on one element.
namespace Autodesk.Revit.DB
{
    public abstract class FilterRule : APIObject
    {
        internal FilterRule()
        {
        }

        /// <summary>Whether the element meets the rule.</summary>
        internal abstract bool ElementPasses(Element element);
    }

    public abstract class FilterValueRule : FilterRule
    {
        internal FilterValueRule(FilterableValueProvider valueProvider)
        {
            ValueProvider = valueProvider ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(valueProvider));
        }

        internal FilterableValueProvider ValueProvider { get; }

        public ElementId GetRuleParameter()
        {
            return ValueProvider is ParameterValueProvider p ? p.Parameter : ElementId.InvalidElementId;
        }

        /// <summary>The element's parameter that the rule reads, or null.</summary>
        internal Parameter GetParameter(Element element)
        {
            return ValueProvider is ParameterValueProvider p ? p.GetParameter(element) : null;
        }
    }
}
