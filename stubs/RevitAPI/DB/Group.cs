// Stand-in for the host's Autodesk.Revit.DB.Group (RevitAPI): a group of elements (its members hold its id
// as their GroupId).
namespace Autodesk.Revit.DB
{
    public class Group : Element
    {
        internal Group()
        {
        }
    }
}
