// Stand-in for the host's Autodesk.Revit.DB.Analysis.ValueAtPoint (RevitAPI): the measured values at one point.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Analysis
{
    public class ValueAtPoint
    {
        private readonly List<double> _values;

        public ValueAtPoint(IList<double> values)
        {
            // The values are copied, as the host does.
            _values = new List<double>(values);
        }

        internal IList<double> GetValues()
        {
            return new List<double>(_values);
        }
    }
}
