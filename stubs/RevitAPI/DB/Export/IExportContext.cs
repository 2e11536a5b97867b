// Stand-in for the host's Autodesk.Revit.DB.IExportContext (RevitAPI): what a CustomExporter calls
// while it walks a view.
namespace Autodesk.Revit.DB
{
    public interface IExportContext
    {
        bool Start();

        void Finish();

        bool IsCanceled();

        RenderNodeAction OnViewBegin(ViewNode node);

        void OnViewEnd(ElementId elementId);

        RenderNodeAction OnElementBegin(ElementId elementId);

        void OnElementEnd(ElementId elementId);

        RenderNodeAction OnInstanceBegin(InstanceNode node);

        void OnInstanceEnd(InstanceNode node);

        RenderNodeAction OnLinkBegin(LinkNode node);

        void OnLinkEnd(LinkNode node);

        RenderNodeAction OnFaceBegin(FaceNode node);

        void OnFaceEnd(FaceNode node);

        void OnRPC(RPCNode node);

        void OnLight(LightNode node);

        void OnMaterial(MaterialNode node);

        void OnPolymesh(PolymeshTopology node);
    }
}
