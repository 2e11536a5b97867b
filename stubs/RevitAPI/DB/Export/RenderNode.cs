// Stand-in for the host's Autodesk.Revit.DB.RenderNode (RevitAPI): the base of the nodes an export walks.
namespace Autodesk.Revit.DB
{
    public abstract class RenderNode
    {
    }
}
