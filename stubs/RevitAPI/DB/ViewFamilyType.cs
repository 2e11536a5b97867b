// Stand-in for the host's Autodesk.Revit.DB.ViewFamilyType (RevitAPI): a view type and its view family.
namespace Autodesk.Revit.DB
{
    public class ViewFamilyType : ElementType
    {
        internal ViewFamilyType(ViewFamily viewFamily)
        {
            ViewFamily = viewFamily;
            // The host names a view type's system family after its view family ("3D View", "Floor Plan", ...).
            SystemFamilyName = viewFamily == ViewFamily.ThreeDimensional ? "3D View"
                : System.Text.RegularExpressions.Regex.Replace(viewFamily.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
        }

        public ViewFamily ViewFamily { get; }
    }
}
