// Stand-in for the host's Autodesk.Revit.DB.ElementIsElementTypeFilter (RevitAPI).
namespace Autodesk.Revit.DB
{
    public class ElementIsElementTypeFilter : ElementQuickFilter
    {
        public ElementIsElementTypeFilter()
            : this(false)
        {
        }

        public ElementIsElementTypeFilter(bool inverted)
            : base(inverted)
        {
        }

        internal override bool Matches(Element element)
        {
            return element is ElementType;
        }
    }
}
