// Stand-in for the host's Autodesk.Revit.DB.LinePatternElement (RevitAPI): a named line pattern of the document.
namespace Autodesk.Revit.DB
{
    public class LinePatternElement : Element
    {
        internal LinePatternElement()
        {
        }
    }
}
