// Stand-in for the host's Autodesk.Revit.DB.CustomExporter (RevitAPI): walks the elements visible
// in a 3D view, and into the linked models there, calling the context as the host does. Nothing is
// rendered here, so it reports elements and links, not their faces or meshes.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class CustomExporter
    {
        private readonly Document _document;
        private readonly IExportContext _context;

        public CustomExporter(Document document, IExportContext context)
        {
            _document = document ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(document));
            _context = context ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(context));
        }

        /// <summary>
        /// This stub never reads this property. In the host, false keeps geometric objects such as
        /// faces and curves out of what the context receives.
        /// </summary>
        public bool IncludeGeometricObjects { get; set; } = true;

        /// <summary>
        /// This stub never reads this property. In the host, true stops the export when a method of
        /// the context raises an error.
        /// </summary>
        public bool ShouldStopOnError { get; set; } = true;

        public void Export(View3D view)
        {
            if (view == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(view));
            }

            if (!ReferenceEquals(view.Document, _document))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The view is not of the exporter's document.");
            }

            if (!_context.Start())
            {
                return;
            }

            var camera = view.IsPerspective ? new CameraInfo(view.Origin.GetLength()) : null;
            if (_context.OnViewBegin(new ViewNode(view.Id, camera)) == RenderNodeAction.Proceed)
            {
                // The elements drawn in the view: those visible there that have geometry.
                var ids = new FilteredElementCollector(_document, view.Id)
                    .Where(e => e.get_BoundingBox(view) != null).Select(e => e.Id).ToList();
                foreach (var id in ids)
                {
                    if (_context.IsCanceled())
                    {
                        break;
                    }

                    ExportElement(_document, id);
                }
            }

            _context.OnViewEnd(view.Id);
            _context.Finish();
        }

        private void ExportElement(Document document, ElementId id)
        {
            if (_context.OnElementBegin(id) == RenderNodeAction.Proceed
                && document.GetElement(id) is RevitLinkInstance link && link.GetLinkDocument() is Document linked)
            {
                var node = new LinkNode(link.GetTypeId(), linked, link.GetTransform());
                if (_context.OnLinkBegin(node) == RenderNodeAction.Proceed)
                {
                    var ids = new FilteredElementCollector(linked).WhereElementIsNotElementType()
                        .Where(e => !(e is View) && e.Category != null && e.get_BoundingBox(null) != null).Select(e => e.Id).ToList();
                    foreach (var linkedId in ids)
                    {
                        if (_context.IsCanceled())
                        {
                            break;
                        }

                        ExportElement(linked, linkedId);
                    }
                }

                _context.OnLinkEnd(node);
            }

            _context.OnElementEnd(id);
        }
    }
}
