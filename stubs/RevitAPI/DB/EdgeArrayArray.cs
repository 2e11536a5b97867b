// Stand-in for the host's Autodesk.Revit.DB.EdgeArrayArray (RevitAPI).
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class EdgeArrayArray : APIObject, IEnumerable
    {
        private readonly List<EdgeArray> items = new List<EdgeArray>();

        public int Size => items.Count;

        public bool IsEmpty => items.Count == 0;

        /// <summary>
        /// This indexer only gets; Revit's can also set an item.
        /// </summary>
        public EdgeArray this[int index]
        {
            get => items[index];
        }

        public void Append(EdgeArray item) => items.Add(item);

        public IEnumerator ForwardIterator() => items.GetEnumerator();

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }
}
