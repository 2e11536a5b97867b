// Stand-in for the host's Autodesk.Revit.DB.Electrical.CableTrayType (RevitAPI).
namespace Autodesk.Revit.DB.Electrical
{
    public class CableTrayType : MEPCurveType
    {
        internal CableTrayType()
        {
        }
    }
}
