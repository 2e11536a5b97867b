// Stand-in for the host's Autodesk.Revit.DB.EdgeArray (RevitAPI).
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class EdgeArray : APIObject, IEnumerable
    {
        private readonly List<Edge> items = new List<Edge>();

        public int Size => items.Count;

        public bool IsEmpty => items.Count == 0;

        /// <summary>
        /// This indexer only gets; Revit's can also set an item.
        /// </summary>
        public Edge this[int index]
        {
            get => items[index];
        }

        public void Append(Edge item) => items.Add(item);

        public IEnumerator ForwardIterator() => items.GetEnumerator();

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }
}
