// Stand-in for the host's Autodesk.Revit.DB.DocumentSet (RevitAPI): a set of documents.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class DocumentSet : APIObject, IEnumerable
    {
        private readonly List<Document> items = new List<Document>();

        public int Size
        {
            get { return items.Count; }
        }

        public bool IsEmpty
        {
            get { return items.Count == 0; }
        }

        public bool Insert(Document document)
        {
            if (document == null || items.Contains(document))
            {
                return false;
            }
            items.Add(document);
            return true;
        }

        public bool Contains(Document document)
        {
            return items.Contains(document);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
