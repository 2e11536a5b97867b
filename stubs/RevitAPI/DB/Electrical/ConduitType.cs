// Stand-in for the host's Autodesk.Revit.DB.Electrical.ConduitType (RevitAPI).
namespace Autodesk.Revit.DB.Electrical
{
    public class ConduitType : MEPCurveType
    {
        internal ConduitType()
        {
        }
    }
}
