// Stand-in for the host's Autodesk.Revit.DB.Analysis.FieldValues (RevitAPI).
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Analysis
{
    public class FieldValues
    {
        private readonly List<ValueAtPoint> _values;

        public FieldValues(IList<ValueAtPoint> valueAtPoint)
        {
            _values = new List<ValueAtPoint>(valueAtPoint);
        }

        internal int Count => _values.Count;
    }
}
