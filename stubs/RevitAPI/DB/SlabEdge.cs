// Stand-in for the host's Autodesk.Revit.DB.HostedSweep and SlabEdge (RevitAPI): a
// sweep along the edge of a floor.
namespace Autodesk.Revit.DB
{
    public class HostedSweep : HostObject
    {
        internal HostedSweep()
        {
        }
    }

    public class SlabEdge : HostedSweep
    {
        internal SlabEdge()
        {
        }
    }
}
