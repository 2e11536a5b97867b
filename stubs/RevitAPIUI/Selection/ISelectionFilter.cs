// Stand-in for the host's Autodesk.Revit.UI.Selection.ISelectionFilter (RevitAPIUI).
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);

        bool AllowReference(Reference reference, XYZ position);
    }
}
