// Stand-in for the host's Autodesk.Revit.DB.Plumbing.FlexPipeType (RevitAPI).
namespace Autodesk.Revit.DB.Plumbing
{
    public class FlexPipeType : MEPCurveType
    {
        internal FlexPipeType()
        {
        }
    }
}
