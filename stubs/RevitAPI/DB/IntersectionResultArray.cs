// Stand-in for the host's Autodesk.Revit.DB.IntersectionResultArray (RevitAPI).
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class IntersectionResultArray : APIObject, IEnumerable
    {
        private readonly List<IntersectionResult> items = new List<IntersectionResult>();

        public int Size => items.Count;

        public bool IsEmpty => items.Count == 0;

        public IntersectionResult this[int index]
        {
            get => items[index];
        }

        public void Append(IntersectionResult item) => items.Add(item);

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }
}
