// Stand-in for the host's Autodesk.Revit.DB.ElementLogicalFilter, LogicalAndFilter and LogicalOrFilter (RevitAPI).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class ElementLogicalFilter : ElementFilter
    {
        private readonly List<ElementFilter> filters;

        internal ElementLogicalFilter(IEnumerable<ElementFilter> filters)
            : base(false)
        {
            this.filters = filters?.ToList() ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(filters));
            if (this.filters.Count == 0 || this.filters.Any(f => f == null))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The filters must be given and not null.");
            }
        }

        public IList<ElementFilter> GetFilters()
        {
            return filters.ToList();
        }

        internal IList<ElementFilter> Filters
        {
            get { return filters; }
        }
    }

    public class LogicalAndFilter : ElementLogicalFilter
    {
        public LogicalAndFilter(IList<ElementFilter> filters)
            : base(filters)
        {
        }

        public LogicalAndFilter(ElementFilter filter1, ElementFilter filter2)
            : base(new[] { filter1, filter2 })
        {
        }

        internal override bool Matches(Element element)
        {
            return Filters.All(f => f.PassesFilter(element));
        }
    }

    public class LogicalOrFilter : ElementLogicalFilter
    {
        public LogicalOrFilter(IList<ElementFilter> filters)
            : base(filters)
        {
        }

        public LogicalOrFilter(ElementFilter filter1, ElementFilter filter2)
            : base(new[] { filter1, filter2 })
        {
        }

        internal override bool Matches(Element element)
        {
            return Filters.Any(f => f.PassesFilter(element));
        }
    }
}
