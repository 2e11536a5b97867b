// Stand-in for the host's Autodesk.Revit.DB.FilterCategoryRule (RevitAPI): passes elements of the given categories.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FilterCategoryRule : FilterRule
    {
        private readonly List<ElementId> categories;

        public FilterCategoryRule(ICollection<ElementId> categories)
        {
            if (categories == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(categories));
            }
            this.categories = categories.ToList();
        }

        public ICollection<ElementId> GetCategories()
        {
            return categories.ToList();
        }

        internal override bool ElementPasses(Element element)
        {
            return element.Category != null && categories.Contains(element.Category.Id);
        }
    }
}
