// Stand-in for the host's Autodesk.Revit.DB.WallKind (RevitAPI).
namespace Autodesk.Revit.DB
{
    public enum WallKind
    {
        Unknown = -1,
        Basic = 0,
        Curtain = 1,
        Stacked = 2,
    }
}
