// Stand-in for the host's Autodesk.Revit.DB.Edge (RevitAPI).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Edge : GeometryObject
    {
        /// <summary>The edge as a polyline: two points for a straight edge, more for a tessellated arc.</summary>
        private readonly List<XYZ> points;

        internal Edge(List<XYZ> points)
        {
            this.points = points;
        }

        internal XYZ Start => points[0];

        internal XYZ End => points[points.Count - 1];

        internal bool SameAs(Edge other)
        {
            if (other.points.Count != points.Count)
            {
                return false;
            }
            var n = points.Count;
            var forward = true;
            var backward = true;
            for (var i = 0; i < n && (forward || backward); i++)
            {
                forward &= points[i].DistanceTo(other.points[i]) < 1e-7;
                backward &= points[i].DistanceTo(other.points[n - 1 - i]) < 1e-7;
            }
            return forward || backward;
        }

        /// <summary>
        /// Gives only a line, or an arc through the middle point when that point is off the chord;
        /// Revit returns the edge's own curve, which may be another kind.
        /// </summary>
        public Curve AsCurve()
        {
            if (points.Count > 2)
            {
                var mid = points[points.Count / 2];
                if ((mid - Start).CrossProduct(End - Start).GetLength() > 1e-9)
                {
                    return Arc.Create(Start, End, mid);
                }
            }
            return Line.CreateBound(Start, End);
        }

        public IList<XYZ> Tessellate() => points.ToList();
    }
}
