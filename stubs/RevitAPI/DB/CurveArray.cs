// Stand-in for the host's Autodesk.Revit.DB.CurveArray (RevitAPI).
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class CurveArray : APIObject, IEnumerable
    {
        private readonly List<Curve> items = new List<Curve>();

        public int Size => items.Count;

        public bool IsEmpty => items.Count == 0;

        /// <summary>
        /// Get only here; RevitAPI's CurveArray indexer can also set items.
        /// </summary>
        public Curve this[int index]
        {
            get => items[index];
        }

        public void Append(Curve item) => items.Add(item);

        public IEnumerator ForwardIterator() => items.GetEnumerator();

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }
}
