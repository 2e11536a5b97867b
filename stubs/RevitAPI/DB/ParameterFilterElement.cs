// Stand-in for the host's Autodesk.Revit.DB.ParameterFilterElement (RevitAPI): a view filter of categories
// and an element filter of parameter rules.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ParameterFilterElement : FilterElement
    {
        private List<ElementId> categories = new List<ElementId>();
        private ElementFilter elementFilter;

        internal ParameterFilterElement()
        {
        }

        public static ParameterFilterElement Create(Document document, string name, ICollection<ElementId> categories)
        {
            var filter = Add(document, name, new ParameterFilterElement());
            filter.SetCategories(categories);
            return filter;
        }

        public static ParameterFilterElement Create(Document document, string name, ICollection<ElementId> categories, ElementFilter elementFilter)
        {
            var filter = Create(document, name, categories);
            filter.SetElementFilter(elementFilter);
            return filter;
        }

        public ICollection<ElementId> GetCategories()
        {
            return categories.ToList();
        }

        /// <summary>
        /// Only null is rejected here; the host also throws ArgumentException when a category
        /// cannot be used in a filter.
        /// </summary>
        internal void SetCategories(ICollection<ElementId> categories)
        {
            this.categories = (categories ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(categories))).ToList();
            NotifyModified();
        }

        public ElementFilter GetElementFilter()
        {
            return elementFilter;
        }

        internal bool SetElementFilter(ElementFilter elementFilter)
        {
            if (!(elementFilter is ElementLogicalFilter) && !(elementFilter is ElementParameterFilter))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("Only logical and parameter filters can be set.");
            }
            this.elementFilter = elementFilter;
            NotifyModified();
            return true;
        }
    }
}
