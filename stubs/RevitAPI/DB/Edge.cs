// Stand-in for the host's Autodesk.Revit.DB.Edge (RevitAPI).
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class Edge : GeometryObject
    {
        internal Edge(XYZ start, XYZ end)
        {
            Start = start;
            End = end;
        }

        internal XYZ Start { get; }

        internal XYZ End { get; }

        public double ApproximateLength => Start.DistanceTo(End);

        public Curve AsCurve() => Line.CreateBound(Start, End);

        public IList<XYZ> Tessellate() => new List<XYZ> { Start, End };
    }
}
