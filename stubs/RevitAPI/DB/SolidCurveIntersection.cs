// Stand-in for the host's Autodesk.Revit.DB.SolidCurveIntersection (RevitAPI).
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class SolidCurveIntersection : APIObject, IEnumerable<Curve>
    {
        internal List<Curve> Segments { get; } = new List<Curve>();

        public int SegmentCount => Segments.Count;

        public IEnumerator<Curve> GetEnumerator() => Segments.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
