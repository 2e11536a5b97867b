// Stand-in for the host's Autodesk.Revit.DB.ElementFilter (RevitAPI): a test that elements pass or fail.
namespace Autodesk.Revit.DB
{
    public abstract class ElementFilter : APIObject
    {
        internal ElementFilter(bool inverted)
        {
            Inverted = inverted;
        }

        public bool Inverted { get; }

        public bool PassesFilter(Element element)
        {
            if (element == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(element));
            }
            return Matches(element) != Inverted;
        }

        public bool PassesFilter(Document document, ElementId id)
        {
            Element element = document?.GetElement(id);
            return element != null && PassesFilter(element);
        }

        /// <summary>Whether the element meets the filter's test before inversion.</summary>
        internal abstract bool Matches(Element element);
    }
}
