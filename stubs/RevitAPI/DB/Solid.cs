// Stand-in for the host's Autodesk.Revit.DB.Solid (RevitAPI).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Solid : GeometryObject
    {
        internal List<Face> FaceList = new List<Face>();

        internal Solid(IEnumerable<Face> faces)
        {
            FaceList = faces.ToList();
        }

        /// <summary>Convex pieces whose union is this solid, where it is known (bent sweeps and revolutions).</summary>
        internal List<Solid> Parts { get; set; }

        internal IEnumerable<List<XYZ>> AllPolys => FaceList.SelectMany(f => f.Polys);

        public FaceArray Faces
        {
            get
            {
                var array = new FaceArray();
                foreach (var face in FaceList)
                {
                    array.Append(face);
                }
                return array;
            }
        }

        public EdgeArray Edges
        {
            get
            {
                var array = new EdgeArray();
                var seen = new List<Edge>();
                foreach (var face in FaceList)
                {
                    foreach (EdgeArray loop in face.EdgeLoops)
                    {
                        foreach (Edge edge in loop)
                        {
                            if (seen.Any(e => e.SameAs(edge)))
                            {
                                continue;
                            }
                            seen.Add(edge);
                            array.Append(edge);
                        }
                    }
                }
                return array;
            }
        }

        public double Volume => AllPolys.Sum(PolyMath.SignedVolume6) / 6;

        public XYZ ComputeCentroid()
        {
            // Sum of the tetrahedra (origin, triangle), weighted by their signed volumes.
            double vol = 0;
            var sum = XYZ.Zero;
            foreach (var poly in AllPolys)
            {
                for (var i = 1; i + 1 < poly.Count; i++)
                {
                    var a = poly[0];
                    var b = poly[i];
                    var c = poly[i + 1];
                    var v = a.DotProduct(b.CrossProduct(c)) / 6;
                    vol += v;
                    sum += (a + b + c) * (v / 4);
                }
            }
            if (Math.Abs(vol) < 1e-12)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The solid has no volume.");
            }
            return sum / vol;
        }

        public BoundingBoxXYZ GetBoundingBox()
        {
            var points = AllPolys.SelectMany(p => p).ToList();
            if (points.Count == 0)
            {
                return null;
            }
            return new BoundingBoxXYZ
            {
                Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z)),
            };
        }

        public SolidCurveIntersection IntersectWithCurve(Curve curve, SolidCurveIntersectionOptions options)
        {
            options = options ?? new SolidCurveIntersectionOptions();
            var inside = options.ResultType == SolidCurveIntersectionMode.CurveSegmentsInside;
            curve.GetDomain(out var a, out var b);
            if (!curve.Bound && !curve.IsCyclic)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The curve must be bound.");
            }
            var cuts = new List<double> { a, b };
            foreach (var face in FaceList)
            {
                foreach (var (_, t) in face.CurveHits(curve))
                {
                    if (t > a && t < b)
                    {
                        cuts.Add(t);
                    }
                }
            }
            cuts = cuts.OrderBy(t => t).ToList();
            var ranges = new List<double[]>();
            for (var i = 0; i + 1 < cuts.Count; i++)
            {
                var t0 = cuts[i];
                var t1 = cuts[i + 1];
                if (t1 - t0 < 1e-9)
                {
                    continue;
                }
                if (Contains(curve.RawPoint((t0 + t1) / 2)) != inside)
                {
                    continue;
                }
                if (ranges.Count > 0 && Math.Abs(ranges[ranges.Count - 1][1] - t0) < 1e-9)
                {
                    ranges[ranges.Count - 1][1] = t1;
                }
                else
                {
                    ranges.Add(new[] { t0, t1 });
                }
            }
            var result = new SolidCurveIntersection();
            foreach (var r in ranges)
            {
                Curve piece;
                if (curve is Line)
                {
                    var p0 = curve.RawPoint(r[0]);
                    var p1 = curve.RawPoint(r[1]);
                    if (p0.DistanceTo(p1) < Line.ShortCurveTolerance)
                    {
                        continue;
                    }
                    piece = Line.CreateBound(p0, p1);
                }
                else
                {
                    piece = curve.Clone();
                    piece.MakeBound(r[0], r[1]);
                }
                result.Segments.Add(piece);
            }
            return result;
        }

        /// <summary>Whether a point is inside the closed solid (winding number by solid angles).</summary>
        internal bool Contains(XYZ point)
        {
            double sum = 0;
            foreach (var poly in AllPolys)
            {
                for (var i = 1; i + 1 < poly.Count; i++)
                {
                    sum += PolyMath.SolidAngle(point, poly[0], poly[i], poly[i + 1]);
                }
            }
            return Math.Abs(sum) > 2 * Math.PI;
        }

        internal Solid Transformed(Transform transform)
        {
            var faces = FaceList.Select(f => f.Transformed(transform)).ToList();
            if (transform.Determinant < 0)
            {
                faces = faces.Select(f => f.WithPolys(f.Polys.Select(PolyMath.Reverse).ToList())).ToList();
            }
            return new Solid(faces) { Parts = Parts?.Select(p => p.Transformed(transform)).ToList() };
        }

        /// <summary>The part of this solid on the side where (p - origin).n &lt;= 0, closed by a cap on the plane.</summary>
        internal Solid ClipKeepBelow(XYZ origin, XYZ n)
        {
            n = n.Normalize();
            var faces = new List<Face>();
            var capSegments = new List<XYZ[]>();
            foreach (var face in FaceList)
            {
                var polys = new List<List<XYZ>>();
                foreach (var poly in face.Polys)
                {
                    var clipped = PolyMath.Clip(poly, origin, n, capSegments);
                    if (clipped.Count >= 3 && PolyMath.Area(clipped) > 1e-12)
                    {
                        polys.Add(clipped);
                    }
                }
                if (polys.Count > 0)
                {
                    faces.Add(face.WithPolys(polys));
                }
            }
            var loops = PolyMath.Chain(capSegments).Where(l => PolyMath.Area(l) > 1e-12).ToList();
            if (loops.Count > 0)
            {
                var x = (loops[0][1] - loops[0][0]).Normalize();
                faces.Add(new PlanarFace(loops[0][0], n, x, loops));
            }
            return new Solid(faces);
        }

        /// <summary>The planes of the polygons (origin, outward normal).</summary>
        internal List<(XYZ origin, XYZ normal)> Planes()
        {
            var planes = new List<(XYZ, XYZ)>();
            foreach (var poly in AllPolys)
            {
                var n = PolyMath.Newell(poly);
                if (n.IsZeroLength())
                {
                    continue;
                }
                n = n.Normalize();
                var o = poly[0];
                if (planes.Any(p => p.Item2.IsAlmostEqualTo(n, 1e-9) && Math.Abs((o - p.Item1).DotProduct(n)) < 1e-9))
                {
                    continue;
                }
                planes.Add((o, n));
            }
            return planes;
        }

        internal bool IsConvex()
        {
            var points = AllPolys.SelectMany(p => p).ToList();
            foreach (var (o, n) in Planes())
            {
                if (points.Any(p => (p - o).DotProduct(n) > 1e-7))
                {
                    return false;
                }
            }
            return true;
        }

        internal bool IsEmpty => FaceList.Count == 0 || Math.Abs(Volume) < 1e-12;
    }
}
