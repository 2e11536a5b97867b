// Stand-in for the host's Autodesk.Revit.DB.ConnectorSetIterator (RevitAPI).
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ConnectorSetIterator : APIObject, IEnumerator
    {
        private readonly List<Connector> items;
        private int index = -1;

        internal ConnectorSetIterator(IEnumerable<Connector> connectors)
        {
            items = new List<Connector>(connectors);
        }

        public object Current => index >= 0 && index < items.Count ? items[index] : null;

        public bool MoveNext()
        {
            if (index < items.Count)
            {
                index++;
            }
            return index < items.Count;
        }

        public void Reset() => index = -1;
    }
}
