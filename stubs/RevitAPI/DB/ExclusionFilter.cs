// Stand-in for the host's Autodesk.Revit.DB.ExclusionFilter (RevitAPI): passes every element but the given ones.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ExclusionFilter : ElementQuickFilter
    {
        private readonly HashSet<ElementId> ids;

        public ExclusionFilter(ICollection<ElementId> idsToExclude)
            : base(false)
        {
            if (idsToExclude == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(idsToExclude));
            }
            ids = new HashSet<ElementId>(idsToExclude.Where(i => i != null));
        }

        internal override bool Matches(Element element)
        {
            return !ids.Contains(element.Id);
        }
    }
}
