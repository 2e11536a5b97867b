// Stand-in for the host's Autodesk.Revit.DB.SelectableInViewFilter (RevitAPI): passes the elements that can
// be picked in a view (shown in it: model elements and the view's own, not hidden).
namespace Autodesk.Revit.DB
{
    public class SelectableInViewFilter : ElementQuickFilter
    {
        private readonly Document document;
        private readonly ElementId viewId;

        public SelectableInViewFilter(Document document, ElementId viewId)
            : this(document, viewId, false)
        {
        }

        public SelectableInViewFilter(Document document, ElementId viewId, bool inverted)
            : base(inverted)
        {
            this.document = document ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(document));
            this.viewId = viewId ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(viewId));
        }

        internal override bool Matches(Element element)
        {
            return document.GetElement(viewId) is View view && view.Shows(element);
        }
    }
}
