// Stand-in for the host's Autodesk.Revit.DB.Analysis.FieldDomainPointsByUV (RevitAPI): points on a face by (u, v).
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Analysis
{
    public class FieldDomainPointsByUV : FieldDomainPointsBase
    {
        private readonly List<UV> _points;

        public FieldDomainPointsByUV(IList<UV> points)
        {
            _points = new List<UV>(points);
        }

        internal override int Count => _points.Count;
    }
}
