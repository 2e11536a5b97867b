// Stand-in for the host's Autodesk.Revit.DB.PreferredJunctionType (RevitAPI).
namespace Autodesk.Revit.DB
{
    public enum PreferredJunctionType
    {
        Tee = 0,
        Tap = 1
    }
}
