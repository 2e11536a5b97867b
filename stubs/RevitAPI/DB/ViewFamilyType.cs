// Stand-in for the host's Autodesk.Revit.DB.ViewFamilyType (RevitAPI): a view type and its view family.
namespace Autodesk.Revit.DB
{
    public class ViewFamilyType : ElementType
    {
        internal ViewFamilyType(ViewFamily viewFamily)
        {
            ViewFamily = viewFamily;
        }

        public ViewFamily ViewFamily { get; }
    }
}
