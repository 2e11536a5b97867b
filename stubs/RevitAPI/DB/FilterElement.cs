// Stand-in for the host's Autodesk.Revit.DB.FilterElement (RevitAPI): a named filter of the document.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class FilterElement : Element
    {
        internal FilterElement()
        {
        }

        public static bool IsNameUnique(Document document, string name)
        {
            return !document.Elements.OfType<FilterElement>().Any(f => f.Name == name);
        }

        /// <summary>Adds a new filter of a name that no filter of the document has.</summary>
        internal static T Add<T>(Document document, string name, T filter) where T : FilterElement
        {
            if (document == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(document));
            }
            if (string.IsNullOrEmpty(name) || !IsNameUnique(document, name))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The filter's name is empty or already used.");
            }
            filter.Name = name;
            document.AddElement(filter);
            return filter;
        }
    }
}
