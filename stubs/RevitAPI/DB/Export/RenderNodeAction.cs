// Stand-in for the host's Autodesk.Revit.DB.RenderNodeAction (RevitAPI).
namespace Autodesk.Revit.DB
{
    public enum RenderNodeAction
    {
        Proceed = 0,
        Skip = 1
    }
}
