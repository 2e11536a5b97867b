// Stand-in for the host's Autodesk.Revit.DB.Plumbing.PipeType (RevitAPI).
namespace Autodesk.Revit.DB.Plumbing
{
    public class PipeType : MEPCurveType
    {
        internal PipeType()
        {
        }
    }
}
