// Stand-in for the host's Autodesk.Revit.DB.ViewNode (RevitAPI): the view an export walks.
namespace Autodesk.Revit.DB
{
    public class ViewNode : RenderNode
    {
        private readonly CameraInfo _camera;

        internal ViewNode(ElementId viewId, CameraInfo camera)
        {
            ViewId = viewId;
            _camera = camera;
        }

        public ElementId ViewId { get; }

        public CameraInfo GetCameraInfo()
        {
            return _camera;
        }
    }
}
