// Stand-in for the host's Autodesk.Revit.DB.ElementSet (RevitAPI): a set of elements.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Revit's ElementSet also offers Erase and ForwardIterator, which this stub lacks.
    /// </summary>
    public class ElementSet : APIObject, IEnumerable
    {
        private readonly List<Element> items = new List<Element>();

        public int Size
        {
            get { return items.Count; }
        }

        public bool IsEmpty
        {
            get { return items.Count == 0; }
        }

        public bool Insert(Element element)
        {
            if (Contains(element))
            {
                return false;
            }
            items.Add(element);
            return true;
        }

        public bool Contains(Element element)
        {
            return element != null && items.Exists(e => e.Id == element.Id && e.Document == element.Document);
        }

        public void Clear()
        {
            items.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
