// Stand-in for the host's Autodesk.Revit.DB.JunctionType (RevitAPI).
namespace Autodesk.Revit.DB
{
    public enum JunctionType
    {
        Tee = 0,
        Tap = 1
    }
}
