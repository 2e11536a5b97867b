// Stand-in for the host's Autodesk.Revit.DB.FillPatternElement (RevitAPI): a named fill pattern of the document.
namespace Autodesk.Revit.DB
{
    public class FillPatternElement : Element
    {
        internal FillPatternElement()
        {
        }
    }
}
