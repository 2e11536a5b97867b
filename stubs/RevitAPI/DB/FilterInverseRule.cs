// Stand-in for the host's Autodesk.Revit.DB.FilterInverseRule (RevitAPI): the opposite of another rule.
namespace Autodesk.Revit.DB
{
    public class FilterInverseRule : FilterRule
    {
        private readonly FilterRule innerRule;

        public FilterInverseRule(FilterRule innerRule)
        {
            this.innerRule = innerRule ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(innerRule));
        }

        public FilterRule GetInnerRule()
        {
            return innerRule;
        }

        internal override bool ElementPasses(Element element)
        {
            return !innerRule.ElementPasses(element);
        }
    }
}
