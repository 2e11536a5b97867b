/*
 * Render-export context that ignores all geometry, materials and lights and only captures the
 * camera of the view being exported. Each node callback either does nothing or returns Proceed.
 * OnViewBegin is the only callback that keeps state: it stores the camera in a property that
 * callers read after the export.
 */
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace MainUi.RelateViews
{
    /// <summary>
    /// Camera stays null if OnViewBegin is never reached.
    /// </summary>
    internal sealed class GetCameraInfoContext : IPhotoRenderContext
    {
        /// <summary>
        /// 取得或设置镜头信息
        /// </summary>
        internal CameraInfo Camera { get; private set; }

        /// <inheritdoc />
        public void Finish()
        {
        }

        /// <inheritdoc />
        public bool IsCanceled() => true;

        /// <inheritdoc />
        public RenderNodeAction OnElementBegin(ElementId elementId) => RenderNodeAction.Proceed;

        /// <inheritdoc />
        public void OnElementEnd(ElementId elementId)
        {
        }

        /// <inheritdoc />
        public RenderNodeAction OnFaceBegin(FaceNode node) => RenderNodeAction.Proceed;

        /// <inheritdoc />
        public void OnFaceEnd(FaceNode node)
        {
        }

        /// <inheritdoc />
        public RenderNodeAction OnInstanceBegin(InstanceNode node) => RenderNodeAction.Proceed;

        /// <inheritdoc />
        public void OnInstanceEnd(InstanceNode node)
        {
        }

        /// <inheritdoc />
        public void OnLight(LightNode node)
        {
        }

        /// <inheritdoc />
        public RenderNodeAction OnLinkBegin(LinkNode node) => RenderNodeAction.Proceed;

        /// <inheritdoc />
        public void OnLinkEnd(LinkNode node)
        {
        }

        /// <inheritdoc />
        public void OnMaterial(MaterialNode node)
        {
        }

        /// <inheritdoc />
        public void OnPolymesh(PolymeshTopology node)
        {
        }

        /// <inheritdoc />
        public void OnRPC(RPCNode node)
        {
        }

        /// <inheritdoc />
        public RenderNodeAction OnViewBegin(Autodesk.Revit.DB.ViewNode node)
        {
            // The camera is captured only on the first view. Later views do not overwrite it,
            // unless the stored Revit object has become invalid.
            if (Camera is null || !Camera.IsValidObject)
            {
                // A view node with no camera leaves the property null, so the next view gets
                // another try.
                Camera = node.GetCameraInfo();
            }

            // Proceed is returned whether or not a camera was stored.
            return RenderNodeAction.Proceed;
        }

        /// <inheritdoc />
        public void OnViewEnd(ElementId elementId)
        {
        }

        /// <inheritdoc />
        public bool Start() => true;
    }
}
