// Stand-in for the host's Autodesk.Revit.DB.FamilyParameter (RevitAPI): a parameter of a family document.
namespace Autodesk.Revit.DB
{
    public class FamilyParameter : APIObject
    {
        private readonly Parameter parameter;

        internal FamilyParameter(Parameter parameter)
        {
            this.parameter = parameter;
        }

        /// <summary>The parameter behind the family parameter (the host keeps such a non-public getter,
        /// which the project reads by reflection).</summary>
        internal Parameter getParameter()
        {
            return parameter;
        }
    }
}
