// Stand-in for the host's Autodesk.Revit.DB.SelectionFilterElement (RevitAPI): a named set of element ids.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class SelectionFilterElement : FilterElement
    {
        private readonly List<ElementId> ids = new List<ElementId>();

        internal SelectionFilterElement()
        {
        }

        /// <summary>Adds a new selection filter of the given ids to the document.</summary>
        internal static SelectionFilterElement Create(Document document, string name, ICollection<ElementId> elementIds)
        {
            var filter = new SelectionFilterElement();
            filter.ids.AddRange(elementIds.Distinct());
            return Add(document, name, filter);
        }

        public ICollection<ElementId> GetElementIds()
        {
            return ids.ToList();
        }
    }
}
