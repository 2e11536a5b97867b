// Stand-in for the host's Autodesk.Revit.DB.Visibility (RevitAPI).
namespace Autodesk.Revit.DB
{
    public enum Visibility
    {
        Invisible = 0,
        Visible = 1,
        Hidden = 2,
        Unknown = 3,
    }
}
