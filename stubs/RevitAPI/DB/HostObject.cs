// Stand-in for the host's Autodesk.Revit.DB.HostObject (RevitAPI): an element that can host others
// (walls, floors, ceilings, roofs, MEP curves).
namespace Autodesk.Revit.DB
{
    public class HostObject : Element
    {
        internal HostObject()
        {
        }
    }
}
