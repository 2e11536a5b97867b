// Stand-in for the host's Autodesk.Revit.DB.Opening (RevitAPI): an opening cut in a host (wall, floor, roof).
namespace Autodesk.Revit.DB
{
    public class Opening : Element
    {
        internal Opening()
        {
        }
    }
}
