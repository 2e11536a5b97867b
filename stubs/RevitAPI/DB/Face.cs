// Stand-in for the host's Autodesk.Revit.DB.Face (RevitAPI).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class Face : GeometryObject
    {
        /// <summary>
        /// The face as oriented planar polygons (outward normal, counterclockwise); holes run clockwise.
        /// A point lies on the face where the polygons' winding numbers sum above zero.
        /// </summary>
        internal List<List<XYZ>> Polys = new List<List<XYZ>>();

        private EdgeArrayArray edgeLoops;

        /// <summary>A copy of this face (same surface) with other polygons.</summary>
        internal abstract Face WithPolys(List<List<XYZ>> polys);

        /// <summary>This face moved by a transform.</summary>
        internal abstract Face Transformed(Transform transform);

        internal abstract UV UVOf(XYZ point);

        public Reference Reference { get; internal set; }

        /// <summary>The face's surface: a plane for a plane face (the project's own CylindricalSurface is no Surface).</summary>
        public Surface GetSurface() =>
            this is PlanarFace pf ? Plane.CreateByOriginAndBasis(pf.Origin, pf.XVector, pf.YVector) : null;

        /// <summary>
        /// This is always false in the stub. In the host, it is true for a face divided into
        /// regions with Split Face.
        /// </summary>
        public bool HasRegions => false;

        /// <summary>
        /// This is always false in the stub. In the host, it is true for a two-sided (degenerate)
        /// face.
        /// </summary>
        public bool IsTwoSided => false;

        public double Area => Polys.Sum(p => PolyMath.Newell(p).DotProduct(PolyNormal(p))) / 2;

        private XYZ PolyNormal(List<XYZ> poly)
        {
            var n = PolyMath.Newell(poly);
            // For a plane face with holes, every polygon is measured along the face's main normal.
            var main = PolyMath.Newell(Polys.OrderByDescending(p => PolyMath.Area(p)).First());
            if (this is PlanarFace && !main.IsZeroLength())
            {
                return main.Normalize();
            }
            return n.IsZeroLength() ? XYZ.BasisZ : n.Normalize();
        }

        public EdgeArrayArray EdgeLoops
        {
            get
            {
                if (edgeLoops == null)
                {
                    edgeLoops = new EdgeArrayArray();
                    foreach (var loop in BoundaryLoops())
                    {
                        var array = new EdgeArray();
                        foreach (var edge in MergeTessellated(loop))
                        {
                            array.Append(new Edge(edge));
                        }
                        edgeLoops.Append(array);
                    }
                }
                return edgeLoops;
            }
        }

        /// <summary>
        /// Splits a boundary loop into edges: runs of short turns (at most the 5 degrees of the stand-in's
        /// arc tessellation) are one edge, a whole circle two.
        /// </summary>
        private static List<List<XYZ>> MergeTessellated(List<XYZ> loop)
        {
            var n = loop.Count;
            bool Smooth(int i)
            {
                var a = loop[(i - 1 + n) % n];
                var b = loop[i];
                var c = loop[(i + 1) % n];
                return (b - a).AngleTo(c - b) < 5.5 * Math.PI / 180;
            }
            var corners = Enumerable.Range(0, n).Where(i => !Smooth(i)).ToList();
            if (corners.Count == 0)
            {
                corners = new List<int> { 0, n / 2 };
            }
            else if (corners.Count == 1)
            {
                corners.Add((corners[0] + n / 2) % n);
                corners.Sort();
            }
            var edges = new List<List<XYZ>>();
            for (var k = 0; k < corners.Count; k++)
            {
                var from = corners[k];
                var to = corners[(k + 1) % corners.Count];
                var edge = new List<XYZ>();
                for (var i = from; ; i = (i + 1) % n)
                {
                    edge.Add(loop[i]);
                    if (i == to && edge.Count > 1)
                    {
                        break;
                    }
                }
                edges.Add(edge);
            }
            return edges;
        }

        /// <summary>The polygon edges that no other polygon of the face shares, chained into loops.</summary>
        internal List<List<XYZ>> BoundaryLoops()
        {
            if (Polys.Count == 1 || this is PlanarFace && Polys.Count <= 1)
            {
                return Polys.Select(p => p.ToList()).ToList();
            }
            var segs = new List<XYZ[]>();
            foreach (var poly in Polys)
            {
                for (var i = 0; i < poly.Count; i++)
                {
                    segs.Add(new[] { poly[i], poly[(i + 1) % poly.Count] });
                }
            }
            var keep = new List<XYZ[]>();
            var used = new bool[segs.Count];
            for (var i = 0; i < segs.Count; i++)
            {
                if (used[i])
                {
                    continue;
                }
                var twin = -1;
                for (var j = 0; j < segs.Count; j++)
                {
                    if (!used[j] && j != i && segs[j][0].DistanceTo(segs[i][1]) < 1e-7 && segs[j][1].DistanceTo(segs[i][0]) < 1e-7)
                    {
                        twin = j;
                        break;
                    }
                }
                if (twin >= 0)
                {
                    used[i] = used[twin] = true;
                }
                else
                {
                    keep.Add(segs[i]);
                }
            }
            return PolyMath.Chain(keep);
        }

        public BoundingBoxUV GetBoundingBox()
        {
            var uvs = Polys.SelectMany(p => p).Select(UVOf).ToList();
            if (uvs.Count == 0)
            {
                return new BoundingBoxUV();
            }
            return new BoundingBoxUV(uvs.Min(u => u.U), uvs.Min(u => u.V), uvs.Max(u => u.U), uvs.Max(u => u.V));
        }

        /// <summary>
        /// Each polygon, hole polygons included, is fanned from its first point into its own
        /// triangles. The host returns one mesh that triangulates the face's area.
        /// </summary>
        public Mesh Triangulate()
        {
            var mesh = new Mesh();
            foreach (var poly in Polys)
            {
                for (var i = 1; i + 1 < poly.Count; i++)
                {
                    mesh.Triangles.Add(new MeshTriangle(poly[0], poly[i], poly[i + 1]));
                }
            }
            return mesh;
        }

        internal bool ContainsInPlane(XYZ point, List<XYZ> poly)
        {
            var n = PolyNormal(poly);
            return PolyMath.Winding2D(poly, point, n) != 0 || PolyMath.BoundaryDistance(poly, point) <= 1e-7;
        }

        /// <summary>Whether a point that lies on the face's surface is inside its boundary.</summary>
        internal bool ContainsPoint(XYZ point)
        {
            if (this is PlanarFace pf)
            {
                var n = pf.FaceNormal;
                var w = 0;
                foreach (var poly in Polys)
                {
                    if (PolyMath.BoundaryDistance(poly, point) <= 1e-7)
                    {
                        return true;
                    }
                    w += PolyMath.Winding2D(poly, point, n);
                }
                return w > 0;
            }
            foreach (var poly in Polys)
            {
                var n = PolyMath.Newell(poly);
                if (n.IsZeroLength())
                {
                    continue;
                }
                n = n.Normalize();
                if (Math.Abs((point - poly[0]).DotProduct(n)) <= 1e-6 && ContainsInPlane(point, poly))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The polygons to test one by one: a plane face is one (possibly holed) region.</summary>
        internal IEnumerable<(XYZ origin, XYZ normal, List<XYZ> poly)> Pieces()
        {
            if (this is PlanarFace pf)
            {
                yield return (Polys.Count > 0 ? Polys[0][0] : pf.Origin, pf.FaceNormal, null);
                yield break;
            }
            foreach (var poly in Polys)
            {
                var n = PolyMath.Newell(poly);
                if (!n.IsZeroLength())
                {
                    yield return (poly[0], n.Normalize(), poly);
                }
            }
        }

        internal bool PieceContains(List<XYZ> poly, XYZ point) => poly == null ? ContainsPoint(point) : ContainsInPlane(point, poly);

        internal IntersectionResult Project(XYZ point)
        {
            IntersectionResult best = null;
            foreach (var (o, n, poly) in Pieces())
            {
                var foot = point - n * (point - o).DotProduct(n);
                if (!PieceContains(poly, foot))
                {
                    continue;
                }
                var dist = foot.DistanceTo(point);
                if (best == null || dist < best.Distance)
                {
                    best = new IntersectionResult { XYZPoint = foot, Distance = dist, UVPoint = UVOf(foot) };
                }
            }
            return best;
        }

        public SetComparisonResult Intersect(Curve curve) => Intersect(curve, out _);

        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results)
        {
            results = new IntersectionResultArray();
            var hits = new List<IntersectionResult>();
            if (this is PlanarFace pf && curve is Line line && InPlane(pf, line))
            {
                // A line in the face's plane: Subset where it runs over the face, with its crossings of the boundary.
                var ts = new List<double>();
                // An unbound line stands here for the span of parameters -1e6 to 1e6. In the host,
                // an unbound line is infinite.
                var a = line.RawPoint(line.Bound ? line.T0 : -1e6);
                var b = line.RawPoint(line.Bound ? line.T1 : 1e6);
                foreach (var poly in Polys)
                {
                    for (var i = 0; i < poly.Count; i++)
                    {
                        CurveIntersector.SegmentClosest(a, b, poly[i], poly[(i + 1) % poly.Count], out var u, out var v);
                        var p = a + (b - a) * u;
                        if (p.DistanceTo(poly[i] + (poly[(i + 1) % poly.Count] - poly[i]) * v) < 1e-9)
                        {
                            ts.Add(u);
                        }
                    }
                }
                ts.Add(0);
                ts.Add(1);
                ts = ts.Distinct().OrderBy(t => t).ToList();
                var inside = false;
                for (var i = 0; i + 1 < ts.Count; i++)
                {
                    inside |= ts[i + 1] - ts[i] > 1e-12 && ContainsPoint(a + (b - a) * ((ts[i] + ts[i + 1]) / 2));
                }
                if (!inside)
                {
                    return SetComparisonResult.Disjoint;
                }
                foreach (var u in ts.Where(t => t > 0 && t < 1 || line.Bound))
                {
                    var p = a + (b - a) * u;
                    if (ContainsPoint(p) && !hits.Any(h => h.XYZPoint.DistanceTo(p) < 1e-6))
                    {
                        hits.Add(new IntersectionResult { XYZPoint = p, Parameter = line.Project(p).Parameter, UVPoint = UVOf(p) });
                        results.Append(hits[hits.Count - 1]);
                    }
                }
                return SetComparisonResult.Subset;
            }
            foreach (var (p, t) in CurveHits(curve))
            {
                if (hits.Any(h => h.XYZPoint.DistanceTo(p) < 1e-6))
                {
                    continue;
                }
                hits.Add(new IntersectionResult { XYZPoint = p, Parameter = t, UVPoint = UVOf(p) });
            }
            foreach (var hit in hits.OrderBy(h => h.Parameter))
            {
                results.Append(hit);
            }
            return hits.Count > 0 ? SetComparisonResult.Overlap : SetComparisonResult.Disjoint;
        }

        private static bool InPlane(PlanarFace face, Line line)
        {
            var n = face.FaceNormal;
            var o = face.Polys.Count > 0 ? face.Polys[0][0] : face.Origin;
            return Math.Abs(line.Direction.DotProduct(n)) < 1e-9 && Math.Abs((line.RawPoint(0) - o).DotProduct(n)) < 1e-9;
        }

        /// <summary>Points (and raw curve parameters) where a curve crosses the face's polygons.</summary>
        internal virtual IEnumerable<(XYZ point, double param)> CurveHits(Curve curve)
        {
            foreach (var (a, ta, b, tb) in CurvePieces(curve))
            {
                foreach (var (o, n, poly) in Pieces())
                {
                    var da = (a - o).DotProduct(n);
                    var db = (b - o).DotProduct(n);
                    if (da * db > 0 || Math.Abs(da - db) < 1e-15)
                    {
                        continue;
                    }
                    var s = da / (da - db);
                    var p = a + (b - a) * s;
                    if (PieceContains(poly, p))
                    {
                        yield return (p, ta + (tb - ta) * s);
                    }
                }
            }
        }

        /// <summary>The curve as straight pieces (an unbound line as one long piece).</summary>
        internal static IEnumerable<(XYZ a, double ta, XYZ b, double tb)> CurvePieces(Curve curve)
        {
            if (curve is Line line)
            {
                double t0 = line.Bound ? line.T0 : -1e6;
                double t1 = line.Bound ? line.T1 : 1e6;
                yield return (line.RawPoint(t0), t0, line.RawPoint(t1), t1);
                yield break;
            }
            curve.GetDomain(out var a, out var b);
            var n = Math.Max(8, curve.TessellationCount(a, b) * 2);
            for (var i = 0; i < n; i++)
            {
                var s = a + (b - a) * i / n;
                var e = a + (b - a) * (i + 1) / n;
                yield return (curve.RawPoint(s), s, curve.RawPoint(e), e);
            }
        }
    }
}
