// Stand-in for the host's Autodesk.Revit.DB.FaceArray (RevitAPI).
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FaceArray : APIObject, IEnumerable
    {
        private readonly List<Face> items = new List<Face>();

        public int Size => items.Count;

        public bool IsEmpty => items.Count == 0;

        /// <summary>
        /// Get only in this stub; Revit's indexer also sets items.
        /// </summary>
        public Face this[int index]
        {
            get => items[index];
        }

        public void Append(Face item) => items.Add(item);

        public IEnumerator ForwardIterator() => items.GetEnumerator();

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }
}
