// Stand-in for the host's Autodesk.Revit.DB.CylindricalFace (RevitAPI).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class CylindricalFace : Face
    {
        private readonly XYZ radius0;
        private readonly XYZ radius1;

        internal CylindricalFace(XYZ origin, XYZ axis, XYZ radius0, XYZ radius1, List<List<XYZ>> polys)
        {
            Origin = origin;
            Axis = axis.Normalize();
            this.radius0 = radius0;
            this.radius1 = radius1;
            Polys = polys;
        }

        /// <summary>A face on the cylinder of an axis and radius; its radius vectors start from the world X side.</summary>
        internal static CylindricalFace Create(XYZ origin, XYZ axis, double radius, List<List<XYZ>> polys)
        {
            var z = axis.Normalize();
            var x = XYZ.BasisX - z * z.DotProduct(XYZ.BasisX);
            if (x.GetLength() < 1e-6)
            {
                x = XYZ.BasisY - z * z.DotProduct(XYZ.BasisY);
            }
            x = x.Normalize();
            return new CylindricalFace(origin, z, x * radius, z.CrossProduct(x) * radius, polys);
        }

        public XYZ Origin { get; }

        public XYZ Axis { get; }

        public XYZ get_Radius(int index) => index == 0 ? radius0 : index == 1 ? radius1 : throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException(nameof(index));

        internal override Face WithPolys(List<List<XYZ>> polys) => new CylindricalFace(Origin, Axis, radius0, radius1, polys);

        internal override Face Transformed(Transform transform) =>
            new CylindricalFace(transform.OfPoint(Origin), transform.OfVector(Axis), transform.OfVector(radius0), transform.OfVector(radius1),
                Polys.Select(p => PolyMath.Transform(p, transform)).ToList());

        /// <summary>A line meets the true cylinder; a hit counts where the face's facets lie at that angle and height.</summary>
        internal override IEnumerable<(XYZ point, double param)> CurveHits(Curve curve)
        {
            if (!(curve is Line line))
            {
                foreach (var hit in base.CurveHits(curve))
                {
                    yield return hit;
                }
                yield break;
            }
            var r = radius0.GetLength();
            var a = line.RawPoint(0);
            var d = line.Direction;
            var w = a - Origin;
            var wp = w - Axis * w.DotProduct(Axis);
            var dp = d - Axis * d.DotProduct(Axis);
            var qa = dp.DotProduct(dp);
            if (qa < 1e-18)
            {
                yield break;
            }
            var qb = 2 * wp.DotProduct(dp);
            var qc = wp.DotProduct(wp) - r * r;
            var disc = qb * qb - 4 * qa * qc;
            if (disc < 0)
            {
                yield break;
            }
            var sq = Math.Sqrt(disc);
            var roots = disc == 0 ? new[] { -qb / (2 * qa) } : new[] { (-qb - sq) / (2 * qa), (-qb + sq) / (2 * qa) };
            foreach (var t in roots)
            {
                if (line.Bound && (t < line.T0 - 1e-9 || t > line.T1 + 1e-9))
                {
                    continue;
                }
                var p = line.RawPoint(t);
                if (OnFacets(p))
                {
                    yield return (p, t);
                }
            }
        }

        /// <summary>Whether the ray from the axis through a point crosses the face's facets.</summary>
        private bool OnFacets(XYZ point)
        {
            var q = Origin + Axis * (point - Origin).DotProduct(Axis);
            var u = point - q;
            if (u.IsZeroLength())
            {
                return false;
            }
            var far = q + u.Normalize() * (radius0.GetLength() * 2 + 1);
            foreach (var (o, n, poly) in Pieces())
            {
                var da = (q - o).DotProduct(n);
                var db = (far - o).DotProduct(n);
                if (da * db > 0 || Math.Abs(da - db) < 1e-15)
                {
                    continue;
                }
                if (PieceContains(poly, q + (far - q) * (da / (da - db))))
                {
                    return true;
                }
            }
            return false;
        }

        internal override UV UVOf(XYZ point)
        {
            var v = point - Origin;
            var r = radius0.GetLength();
            return new UV(Math.Atan2(v.DotProduct(radius1.Normalize()), v.DotProduct(radius0.Normalize())) * r, v.DotProduct(Axis));
        }
    }
}
