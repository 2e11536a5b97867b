// Stand-in for the host's Autodesk.Revit.DB.GeometryCreationUtilities (RevitAPI).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class GeometryCreationUtilities
    {
        /// <summary>A profile loop as a polygon, with the curve that each edge comes from.</summary>
        private sealed class Ring
        {
            public List<XYZ> Points = new List<XYZ>();
            public List<Curve> Sources = new List<Curve>();

            public static Ring Of(CurveLoop loop)
            {
                if (loop.IsOpen())
                {
                    throw new Autodesk.Revit.Exceptions.ArgumentException("The profile loop is open.");
                }
                var ring = new Ring();
                foreach (var curve in loop)
                {
                    var pts = curve.Tessellate();
                    for (var i = 0; i + 1 < pts.Count; i++)
                    {
                        ring.Points.Add(pts[i]);
                        ring.Sources.Add(curve);
                    }
                }
                return ring;
            }

            public void Reverse()
            {
                // Edge i runs Points[i] -> Points[i+1]; reversed, it runs the other way.
                var n = Points.Count;
                var pts = new List<XYZ>();
                var src = new List<Curve>();
                for (var i = 0; i < n; i++)
                {
                    pts.Add(Points[(n - i) % n]);
                    src.Add(Sources[(n - i - 1 + n) % n]);
                }
                Points = pts;
                Sources = src;
            }
        }

        /// <summary>Orients the rings counterclockwise about n (outer) and clockwise (holes).</summary>
        private static List<Ring> Orient(IList<CurveLoop> loops, XYZ n)
        {
            var rings = loops.Select(Ring.Of).ToList();
            foreach (var ring in rings)
            {
                var depth = rings.Count(o => !ReferenceEquals(o, ring) && PolyMath.Winding2D(o.Points, ring.Points[0], n) != 0);
                var ccw = PolyMath.Newell(ring.Points).DotProduct(n) > 0;
                if (ccw == (depth % 2 == 1))
                {
                    ring.Reverse();
                }
            }
            return rings;
        }

        private static List<XYZ> Quad(XYZ a, XYZ b, XYZ c, XYZ d)
        {
            var list = new List<XYZ>();
            foreach (var p in new[] { a, b, c, d })
            {
                if (list.Count == 0 || list[list.Count - 1].DistanceTo(p) > 1e-9)
                {
                    list.Add(p);
                }
            }
            if (list.Count > 1 && list[0].DistanceTo(list[list.Count - 1]) <= 1e-9)
            {
                list.RemoveAt(list.Count - 1);
            }
            return list;
        }

        private static Solid Finish(List<Face> faces)
        {
            var solid = new Solid(faces);
            if (solid.Volume < 0)
            {
                solid = new Solid(faces.Select(f => f.WithPolys(f.Polys.Select(PolyMath.Reverse).ToList())));
            }
            return solid;
        }

        /// <summary>
        /// The convex pieces between successive placements of one convex ring (null for anything else), which let
        /// the Boolean utilities cut a bent solid piece by piece.
        /// </summary>
        private static List<Solid> Pieces(List<Ring> rings, IList<Transform> frames, int segments, XYZ normal)
        {
            if (rings.Count != 1)
            {
                return null;
            }
            var ring = rings[0].Points;
            var n = ring.Count;
            for (var i = 0; i < n; i++)
            {
                var turn = (ring[(i + 1) % n] - ring[i]).CrossProduct(ring[(i + 2) % n] - ring[(i + 1) % n]);
                if (turn.DotProduct(normal) < -1e-12)
                {
                    return null;
                }
            }
            var pieces = new List<Solid>();
            for (var k = 0; k < segments; k++)
            {
                var f0 = frames[k];
                var f1 = frames[(k + 1) % frames.Count];
                var faces = new List<Face>
                {
                    PlanarFace.FromLoops(new List<List<XYZ>> { PolyMath.Reverse(PolyMath.Transform(ring, f0)) }),
                    PlanarFace.FromLoops(new List<List<XYZ>> { PolyMath.Transform(ring, f1) }),
                };
                for (var i = 0; i < n; i++)
                {
                    var a = ring[i];
                    var b = ring[(i + 1) % n];
                    var q = Quad(f0.OfPoint(a), f0.OfPoint(b), f1.OfPoint(b), f1.OfPoint(a));
                    if (q.Count >= 3 && PolyMath.Area(q) > 1e-12)
                    {
                        faces.Add(PlanarFace.FromLoops(new List<List<XYZ>> { q }));
                    }
                }
                pieces.Add(Finish(faces));
            }
            return pieces;
        }

        /// <summary>
        /// Only lines and arcs whose plane is perpendicular to the extrusion axis become planar and
        /// cylindrical faces here. Every other curve, such as a spline, an ellipse or a tilted arc,
        /// is replaced by faceted quads from its tessellation, so the solid only approximates the
        /// exact extruded surface that Revit builds.
        /// </summary>
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist)
        {
            if (profileLoops == null || profileLoops.Count == 0)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("No profile loops.");
            }
            if (extrusionDist <= 0 || extrusionDir.IsZeroLength())
            {
                throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException("The extrusion distance must be positive.");
            }
            var axis = extrusionDir.Normalize();
            var d = axis * extrusionDist;
            var rings = Orient(profileLoops, axis);
            var faces = new List<Face>
            {
                PlanarFace.FromLoops(rings.Select(r => PolyMath.Reverse(r.Points)).ToList()),
                PlanarFace.FromLoops(rings.Select(r => r.Points.Select(p => p + d).ToList()).ToList()),
            };
            foreach (var ring in rings)
            {
                var n = ring.Points.Count;
                var i = 0;
                // Start at the beginning of a source curve so that each curve makes one face.
                var start = 0;
                while (start < n && ReferenceEquals(ring.Sources[start], ring.Sources[(start - 1 + n) % n]) && n > 1)
                {
                    start++;
                }
                if (start == n)
                {
                    start = 0;
                }
                while (i < n)
                {
                    var k = (start + i) % n;
                    var source = ring.Sources[k];
                    var quads = new List<List<XYZ>>();
                    while (i < n && ReferenceEquals(ring.Sources[(start + i) % n], source))
                    {
                        var a = ring.Points[(start + i) % n];
                        var b = ring.Points[(start + i + 1) % n];
                        quads.Add(Quad(a, b, b + d, a + d));
                        i++;
                    }
                    if (source is Line)
                    {
                        faces.Add(PlanarFace.FromLoops(quads));
                    }
                    else if (source is Arc arc && Math.Abs(Math.Abs(arc.Normal.DotProduct(axis)) - 1) < 1e-9)
                    {
                        faces.Add(CylindricalFace.Create(arc.Center, axis, arc.Radius, quads));
                    }
                    else
                    {
                        faces.Add(new FacetedFace(quads));
                    }
                }
            }
            return Finish(faces);
        }

        /// <summary>
        /// Here the sweep is stepped in slices of at most π/36; a quarter turn, for example, gives
        /// 18 slices. Lines become cylindrical, conical or planar faces, but arcs and all other
        /// curves become faceted quads. Revit, unlike this stub, builds exact revolved surfaces,
        /// such as a torus from an arc.
        /// </summary>
        public static Solid CreateRevolvedGeometry(Frame coordinateFrame, IList<CurveLoop> profileLoops, double startAngle, double endAngle)
        {
            if (endAngle <= startAngle)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The end angle must be greater than the start angle.");
            }
            var o = coordinateFrame.Origin;
            var z = coordinateFrame.BasisZ.Normalize();
            var all = profileLoops.SelectMany(l => l.SelectMany(c => c.Tessellate())).ToList();
            var c0 = all.Aggregate(XYZ.Zero, (s, p) => s + p) / all.Count;
            var radial = (c0 - o) - z * (c0 - o).DotProduct(z);
            if (radial.IsZeroLength())
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The profile lies on the axis.");
            }
            var m = z.CrossProduct(radial).Normalize();
            var rings = Orient(profileLoops, m);
            var full = endAngle - startAngle >= 2 * Math.PI - 1e-9;
            var steps = Math.Max(2, (int)Math.Ceiling((endAngle - startAngle) / (Math.PI / 36)));
            var rot = Enumerable.Range(0, steps + 1)
                .Select(k => Transform.CreateRotationAtPoint(z, startAngle + (endAngle - startAngle) * k / steps, o)).ToList();
            var faces = new List<Face>();
            var bx = coordinateFrame.BasisX.Normalize();
            var by = z.CrossProduct(bx);
            foreach (var ring in rings)
            {
                var n = ring.Points.Count;
                var groups = new Dictionary<Curve, List<List<XYZ>>>();
                var order = new List<Curve>();
                for (var i = 0; i < n; i++)
                {
                    var a = ring.Points[i];
                    var b = ring.Points[(i + 1) % n];
                    if (!groups.TryGetValue(ring.Sources[i], out var quads))
                    {
                        quads = new List<List<XYZ>>();
                        groups[ring.Sources[i]] = quads;
                        order.Add(ring.Sources[i]);
                    }
                    for (var k = 0; k < steps; k++)
                    {
                        var q = Quad(rot[k].OfPoint(a), rot[k].OfPoint(b), rot[k + 1].OfPoint(b), rot[k + 1].OfPoint(a));
                        if (q.Count >= 3)
                        {
                            quads.Add(q);
                        }
                    }
                }
                foreach (var source in order)
                {
                    var quads = groups[source];
                    if (quads.Count == 0)
                    {
                        continue;
                    }
                    faces.Add(RevolvedFace(source, quads, o, z, bx, by));
                }
            }
            if (!full)
            {
                faces.Add(PlanarFace.FromLoops(rings.Select(r => PolyMath.Reverse(PolyMath.Transform(r.Points, rot[0]))).ToList()));
                faces.Add(PlanarFace.FromLoops(rings.Select(r => PolyMath.Transform(r.Points, rot[steps])).ToList()));
            }
            var solid = Finish(faces);
            if (!solid.IsConvex())
            {
                // Parts is a stub-only member that Revit's Solid does not have. Here it is filled
                // only for a non-convex result revolved from a single convex ring, and Pieces
                // leaves it null in every other case.
                solid.Parts = Pieces(rings, rot, steps, m);
            }
            return solid;
        }

        private static Face RevolvedFace(Curve source, List<List<XYZ>> quads, XYZ o, XYZ z, XYZ bx, XYZ by)
        {
            if (!(source is Line line))
            {
                return new FacetedFace(quads);
            }
            var a = line.GetEndPoint(0) - o;
            var b = line.GetEndPoint(1) - o;
            double ha = a.DotProduct(z), hb = b.DotProduct(z);
            double ra = (a - z * ha).GetLength(), rb = (b - z * hb).GetLength();
            if (Math.Abs(ra - rb) < 1e-9)
            {
                return CylindricalFace.Create(o, z, ra, quads);
            }
            if (Math.Abs(ha - hb) < 1e-9)
            {
                return PlanarFace.FromLoops(quads);
            }
            // The apex is where the line meets the axis; the axis points to the widening side.
            var apexH = ha - ra * (hb - ha) / (rb - ra);
            var axis = (hb - ha) * (rb - ra) > 0 ? z : z.Negate();
            var half = Math.Atan(Math.Abs(rb - ra) / Math.Abs(hb - ha));
            return new ConicalFace(o + z * apexH, axis, bx, by, half, quads);
        }

        /// <summary>
        /// Apart from a single straight line, which becomes an exact extrusion, the path is
        /// tessellated. The profile is carried along it with minimal-rotation frames, and the swept
        /// surface is made of faceted quads rather than Revit's exact surface. The stub also never
        /// checks that the profile lies in the plane perpendicular to the path at the attachment
        /// point, which Revit requires; the profile is simply moved to the tessellated path point
        /// nearest the attachment point.
        /// </summary>
        public static Solid CreateSweptGeometry(CurveLoop sweepPath, int pathAttachmentCurveIndex, double pathAttachmentParameter, IList<CurveLoop> profileLoops)
        {
            var path = sweepPath.ToList();
            if (path.Count == 0)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The sweep path is empty.");
            }
            // An attachment curve index outside the path is not validated here and fails in the
            // list indexer, whereas Revit checks the index and reports it as an invalid argument.
            var attach = path[pathAttachmentCurveIndex].Evaluate(pathAttachmentParameter, false);
            if (path.Count == 1 && path[0] is Line straight)
            {
                // A straight path: the profile, moved to the path's start, extruded along it.
                var move = Transform.CreateTranslation(straight.GetEndPoint(0) - attach);
                var loops = profileLoops.Select(l =>
                {
                    var copy = CurveLoop.Create(l.ToList());
                    copy.Transform(move);
                    return copy;
                }).ToList();
                return CreateExtrusionGeometry(loops, straight.Direction, straight.Length);
            }
            // Path points and tangents.
            var pts = new List<XYZ>();
            foreach (var curve in path)
            {
                var t = curve.Tessellate();
                for (var i = pts.Count == 0 ? 0 : 1; i < t.Count; i++)
                {
                    pts.Add(t[i]);
                }
            }
            var closed = !sweepPath.IsOpen();
            if (closed && pts.Count > 1 && pts[0].DistanceTo(pts[pts.Count - 1]) < 1e-7)
            {
                pts.RemoveAt(pts.Count - 1);
            }
            var count = pts.Count;
            var tangents = new List<XYZ>();
            for (var i = 0; i < count; i++)
            {
                var prev = i > 0 ? pts[i] - pts[i - 1] : closed ? pts[0] - pts[count - 1] : null;
                var next = i + 1 < count ? pts[i + 1] - pts[i] : closed ? pts[0] - pts[count - 1] : null;
                var t = (prev == null ? XYZ.Zero : prev.Normalize()) + (next == null ? XYZ.Zero : next.Normalize());
                tangents.Add(t.Normalize());
            }
            var att = Enumerable.Range(0, count).OrderBy(i => pts[i].DistanceTo(attach)).First();
            var baseRings = Orient(profileLoops, tangents[att]);
            var frames = new Transform[count];
            frames[att] = Transform.CreateTranslation(pts[att] - attach);
            for (var i = att + 1; i < count; i++)
            {
                frames[i] = Step(frames[i - 1], pts[i - 1], tangents[i - 1], pts[i], tangents[i]);
            }
            for (var i = att - 1; i >= 0; i--)
            {
                frames[i] = Step(frames[i + 1], pts[i + 1], tangents[i + 1], pts[i], tangents[i]);
            }
            var faces = new List<Face>();
            var segs = closed ? count : count - 1;
            foreach (var ring in baseRings)
            {
                var n = ring.Points.Count;
                var quads = new List<List<XYZ>>();
                for (var s = 0; s < segs; s++)
                {
                    var f0 = frames[s];
                    var f1 = frames[(s + 1) % count];
                    for (var i = 0; i < n; i++)
                    {
                        var a = ring.Points[i];
                        var b = ring.Points[(i + 1) % n];
                        quads.Add(Quad(f0.OfPoint(a), f0.OfPoint(b), f1.OfPoint(b), f1.OfPoint(a)));
                    }
                }
                faces.Add(new FacetedFace(quads));
            }
            if (!closed)
            {
                faces.Add(PlanarFace.FromLoops(baseRings.Select(r => PolyMath.Reverse(PolyMath.Transform(r.Points, frames[0]))).ToList()));
                faces.Add(PlanarFace.FromLoops(baseRings.Select(r => PolyMath.Transform(r.Points, frames[count - 1])).ToList()));
            }
            var swept = Finish(faces);
            if (!swept.IsConvex())
            {
                swept.Parts = Pieces(baseRings, frames, segs, tangents[att]);
            }
            return swept;
        }

        /// <summary>Carries a frame along the path: the least rotation from one tangent to the next, then the move.</summary>
        private static Transform Step(Transform frame, XYZ p0, XYZ t0, XYZ p1, XYZ t1)
        {
            var axis = t0.CrossProduct(t1);
            var rotation = axis.IsZeroLength()
                ? Transform.Identity
                : Transform.CreateRotationAtPoint(axis, t0.AngleTo(t1), p0);
            return Transform.CreateTranslation(p1 - p0).Multiply(rotation).Multiply(frame);
        }
    }
}
