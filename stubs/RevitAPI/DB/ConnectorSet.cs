// Stand-in for the host's Autodesk.Revit.DB.ConnectorSet (RevitAPI).
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ConnectorSet : APIObject, IEnumerable
    {
        private readonly List<Connector> items = new List<Connector>();

        public ConnectorSet()
        {
        }

        internal ConnectorSet(IEnumerable<Connector> connectors)
        {
            foreach (var c in connectors)
            {
                Insert(c);
            }
        }

        public int Size => items.Count;

        public bool IsEmpty => items.Count == 0;

        /// <summary>
        /// Internal in this stub, so only stub code fills a set; RevitAPI's ConnectorSet.Insert is
        /// public.
        /// </summary>
        internal bool Insert(Connector item)
        {
            if (item == null || items.Contains(item))
            {
                return false;
            }
            items.Add(item);
            return true;
        }

        public bool Contains(Connector item) => items.Contains(item);

        public IEnumerator GetEnumerator() => new ConnectorSetIterator(items);
    }
}
