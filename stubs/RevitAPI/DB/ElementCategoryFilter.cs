// Stand-in for the host's Autodesk.Revit.DB.ElementCategoryFilter and ElementMulticategoryFilter (RevitAPI).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementCategoryFilter : ElementQuickFilter
    {
        public ElementCategoryFilter(BuiltInCategory category)
            : this(new ElementId(category), false)
        {
        }

        public ElementCategoryFilter(BuiltInCategory category, bool inverted)
            : this(new ElementId(category), inverted)
        {
        }

        public ElementCategoryFilter(ElementId categoryId)
            : this(categoryId, false)
        {
        }

        public ElementCategoryFilter(ElementId categoryId, bool inverted)
            : base(inverted)
        {
            CategoryId = categoryId ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(categoryId));
        }

        /// <summary>
        /// Internal here, so callers cannot read it, unlike Revit, where CategoryId is a public
        /// property.
        /// </summary>
        internal ElementId CategoryId { get; }

        internal override bool Matches(Element element)
        {
            return element.Category != null && element.Category.Id == CategoryId;
        }
    }

    /// <summary>
    /// Revit's version returns its categories through GetCategoryIds, which this stub lacks.
    /// </summary>
    public class ElementMulticategoryFilter : ElementQuickFilter
    {
        private readonly HashSet<int> categoryIds;

        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories)
            : this(categories, false)
        {
        }

        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories, bool inverted)
            : base(inverted)
        {
            if (categories == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(categories));
            }
            categoryIds = new HashSet<int>(categories.Select(c => (int)c));
        }

        public ElementMulticategoryFilter(ICollection<ElementId> categoryIds)
            : this(categoryIds, false)
        {
        }

        public ElementMulticategoryFilter(ICollection<ElementId> categoryIds, bool inverted)
            : base(inverted)
        {
            if (categoryIds == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(categoryIds));
            }
            this.categoryIds = new HashSet<int>(categoryIds.Select(c => c.IntegerValue));
        }

        internal override bool Matches(Element element)
        {
            return element.Category != null && categoryIds.Contains(element.Category.Id.IntegerValue);
        }
    }
}
