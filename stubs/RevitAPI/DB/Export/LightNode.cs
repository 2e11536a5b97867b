// Stand-in for the host's Autodesk.Revit.DB.LightNode (RevitAPI): a node of an export; the stand-in's
// exporter walks elements and links only, so it makes none of these.
namespace Autodesk.Revit.DB
{
    public class LightNode : RenderNode
    {
        private LightNode()
        {
        }
    }
}
