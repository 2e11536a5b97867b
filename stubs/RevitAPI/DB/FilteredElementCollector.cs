// Stand-in for the host's Autodesk.Revit.DB.FilteredElementCollector (RevitAPI): picks the document's elements
// that pass the filters applied to it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        private readonly Document document;
        private readonly List<Func<Element, bool>> tests = new List<Func<Element, bool>>();
        private IEnumerable<Element> source;
        private bool filtered;

        public FilteredElementCollector(Document document)
        {
            this.document = document ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(document));
            source = document.Elements;
        }

        /// <summary>The elements visible in the view: its own elements and the model's, not hidden in it.</summary>
        public FilteredElementCollector(Document document, ElementId viewId)
            : this(document)
        {
            if (!(document.GetElement(viewId) is View view))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The id is not a view of the document.");
            }
            source = document.Elements.Where(view.Shows);
            filtered = true;
        }

        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds)
            : this(document)
        {
            if (elementIds == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(elementIds));
            }
            var ids = new HashSet<ElementId>(elementIds);
            source = document.Elements.Where(e => ids.Contains(e.Id));
            filtered = true;
        }

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            if (filter == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(filter));
            }
            return Add(filter.PassesFilter);
        }

        public FilteredElementCollector OfClass(Type type)
        {
            return WherePasses(new ElementClassFilter(type));
        }

        public FilteredElementCollector OfCategory(BuiltInCategory category)
        {
            return WherePasses(new ElementCategoryFilter(category));
        }

        public FilteredElementCollector OfCategoryId(ElementId categoryId)
        {
            return WherePasses(new ElementCategoryFilter(categoryId));
        }

        public FilteredElementCollector WhereElementIsElementType()
        {
            return WherePasses(new ElementIsElementTypeFilter());
        }

        public FilteredElementCollector WhereElementIsNotElementType()
        {
            return WherePasses(new ElementIsElementTypeFilter(true));
        }

        public FilteredElementCollector UnionWith(FilteredElementCollector other)
        {
            if (other == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(other));
            }
            List<Element> mine = Collect().ToList();
            var ids = new HashSet<ElementId>(mine.Select(e => e.Id));
            source = mine.Concat(other.Collect().Where(e => !ids.Contains(e.Id))).OrderBy(e => e.Id.IntegerValue).ToList();
            tests.Clear();
            filtered = true;
            return this;
        }

        public IList<Element> ToElements()
        {
            return Collect().ToList();
        }

        public ICollection<ElementId> ToElementIds()
        {
            return Collect().Select(e => e.Id).ToList();
        }

        public Element FirstElement()
        {
            return Collect().FirstOrDefault();
        }

        public IEnumerator<Element> GetEnumerator()
        {
            return Collect().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Disposing does nothing in this stub, so the collector keeps working afterwards, whereas
        /// Revit's Dispose releases the underlying native collector.
        /// </summary>
        public void Dispose()
        {
        }

        private FilteredElementCollector Add(Func<Element, bool> test)
        {
            tests.Add(test);
            filtered = true;
            return this;
        }

        private IEnumerable<Element> Collect()
        {
            if (!filtered)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("No filters have been applied to the collector.");
            }
            List<Func<Element, bool>> applied = tests.ToList();
            return source.ToList().Where(e => applied.All(t => t(e)));
        }
    }
}
