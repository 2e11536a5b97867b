// Stand-in for the host's Autodesk.Revit.DB.Grid (RevitAPI): a grid line.
namespace Autodesk.Revit.DB
{
    public class Grid : Element
    {
        internal Grid()
        {
        }
    }
}
