// Stand-in for the host's Autodesk.Revit.DB.Plumbing.PipingSystemType (RevitAPI).
namespace Autodesk.Revit.DB.Plumbing
{
    public class PipingSystemType : MEPSystemType
    {
        internal PipingSystemType()
        {
        }
    }
}
