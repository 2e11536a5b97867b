// Stand-in for the host's Autodesk.Revit.DB.HostObjAttributes (RevitAPI): the type of a host object.
namespace Autodesk.Revit.DB
{
    public class HostObjAttributes : ElementType
    {
        internal HostObjAttributes()
        {
        }
    }
}
