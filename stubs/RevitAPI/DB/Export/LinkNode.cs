// Stand-in for the host's Autodesk.Revit.DB.LinkNode (RevitAPI): a linked model an export walks into.
namespace Autodesk.Revit.DB
{
    public class LinkNode : RenderNode
    {
        private readonly Document _document;
        private readonly Transform _transform;

        internal LinkNode(ElementId symbolId, Document document, Transform transform)
        {
            SymbolId = symbolId;
            _document = document;
            _transform = transform;
        }

        internal ElementId SymbolId { get; }

        internal Document GetDocument()
        {
            return _document;
        }

        internal Transform GetTransform()
        {
            return _transform;
        }
    }
}
