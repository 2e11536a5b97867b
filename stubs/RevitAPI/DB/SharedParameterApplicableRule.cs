// Stand-in for the host's Autodesk.Revit.DB.SharedParameterApplicableRule (RevitAPI): passes elements that
// have a shared parameter of the given name.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class SharedParameterApplicableRule : FilterRule
    {
        public SharedParameterApplicableRule(string parameterName)
        {
            ParameterName = parameterName ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(parameterName));
        }

        public string ParameterName { get; set; }

        internal override bool ElementPasses(Element element)
        {
            return element.GetParameters(ParameterName).Any(p => p.IsShared);
        }
    }
}
