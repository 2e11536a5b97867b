// Stand-in for the host's Autodesk.Revit.UI.PostableCommand (RevitAPIUI): the host commands the add-in posts.
namespace Autodesk.Revit.UI
{
    public enum PostableCommand
    {
        TileWindows
    }
}
