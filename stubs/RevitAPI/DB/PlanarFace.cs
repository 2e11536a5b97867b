// Stand-in for the host's Autodesk.Revit.DB.PlanarFace (RevitAPI).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class PlanarFace : Face
    {
        internal PlanarFace(XYZ origin, XYZ normal, XYZ xVector, List<List<XYZ>> polys)
        {
            Origin = origin;
            FaceNormal = normal.Normalize();
            XVector = xVector.Normalize();
            YVector = FaceNormal.CrossProduct(XVector);
            Polys = polys;
        }

        /// <summary>A plane face from its loops; the normal follows the largest loop's orientation.</summary>
        internal static PlanarFace FromLoops(List<List<XYZ>> loops)
        {
            var main = loops.OrderByDescending(PolyMath.Area).First();
            var n = PolyMath.Newell(main).Normalize();
            var x = (main[1] - main[0]).Normalize();
            return new PlanarFace(main[0], n, x, loops);
        }

        public XYZ Origin { get; }

        public XYZ FaceNormal { get; }

        public XYZ XVector { get; }

        public XYZ YVector { get; }

        internal override Face WithPolys(List<List<XYZ>> polys) => new PlanarFace(Origin, FaceNormal, XVector, polys);

        internal override Face Transformed(Transform transform) =>
            new PlanarFace(transform.OfPoint(Origin), transform.OfVector(FaceNormal) * (transform.Determinant < 0 ? -1 : 1),
                transform.OfVector(XVector), Polys.Select(p => PolyMath.Transform(p, transform)).ToList());

        internal override UV UVOf(XYZ point)
        {
            var v = point - Origin;
            return new UV(v.DotProduct(XVector), v.DotProduct(YVector));
        }
    }
}
