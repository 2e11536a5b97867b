// Stand-in for the host's Autodesk.Revit.UI.DockPosition (RevitAPIUI).
namespace Autodesk.Revit.UI
{
    public enum DockPosition
    {
        Top = 56,
        Left = 59,
        Right = 57,
        Bottom = 58,
        Floating = 60,
        Tabbed = 61
    }
}
