// Stand-in helper of the host's Autodesk.Revit.DB.Curve.Intersect (RevitAPI): the curve-curve intersection math.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    internal static class CurveIntersector
    {
        private const double Tol = Curve.Tol;

        private static void Add(List<IntersectionResult> list, XYZ p, double s, double t)
        {
            if (list.Any(r => r.XYZPoint.DistanceTo(p) <= Tol * 10))
            {
                return;
            }
            list.Add(new IntersectionResult { XYZPoint = p, Parameter = s, UVPoint = new UV(s, t) });
        }

        /// <summary>
        /// This stub reports only Overlap or Disjoint for the line-arc and general paths, based on
        /// whether any point was found; RevitAPI's Curve.Intersect can also report Equal, Subset or
        /// Superset for curves that coincide along a stretch, which here only LineLine returns.
        /// </summary>
        private static SetComparisonResult Finish(List<IntersectionResult> list, IntersectionResultArray results)
        {
            foreach (var r in list.OrderBy(r => r.Parameter))
            {
                results.Append(r);
            }
            return list.Count > 0 ? SetComparisonResult.Overlap : SetComparisonResult.Disjoint;
        }

        private static bool InRange(Curve c, double t, double tolerance) =>
            !c.Bound || (t >= c.T0 - tolerance && t <= c.T1 + tolerance);

        public static SetComparisonResult LineLine(Line l1, Line l2, IntersectionResultArray results)
        {
            var d1 = l1.Direction;
            var d2 = l2.Direction;
            var o1 = l1.RawPoint(0);
            var o2 = l2.RawPoint(0);
            var n = d1.CrossProduct(d2);
            if (n.GetLength() < 1e-9)
            {
                var w = o2 - o1;
                var off = w - d1 * w.DotProduct(d1);
                if (off.GetLength() > Tol)
                {
                    return SetComparisonResult.Disjoint;
                }
                // Collinear: compare the two parameter ranges on l1.
                var k = d1.DotProduct(d2);
                var shift = w.DotProduct(d1);
                double c0 = l2.Bound ? shift + k * l2.T0 : double.NegativeInfinity;
                double c1 = l2.Bound ? shift + k * l2.T1 : double.PositiveInfinity;
                if (c0 > c1)
                {
                    var tmp = c0;
                    c0 = c1;
                    c1 = tmp;
                }
                double a0 = l1.Bound ? l1.T0 : double.NegativeInfinity;
                double a1 = l1.Bound ? l1.T1 : double.PositiveInfinity;
                var lo = Math.Max(a0, c0);
                var hi = Math.Min(a1, c1);
                if (hi < lo - Tol)
                {
                    return SetComparisonResult.Disjoint;
                }
                if (hi - lo <= Tol)
                {
                    results.Append(new IntersectionResult { XYZPoint = l1.RawPoint(lo), Parameter = lo });
                    return SetComparisonResult.Subset;
                }
                bool Same(double x, double y) => (double.IsInfinity(x) && x == y) || Math.Abs(x - y) <= Tol;
                if (!double.IsInfinity(lo))
                {
                    results.Append(new IntersectionResult { XYZPoint = l1.RawPoint(lo), Parameter = lo });
                }
                if (!double.IsInfinity(hi))
                {
                    results.Append(new IntersectionResult { XYZPoint = l1.RawPoint(hi), Parameter = hi });
                }
                if (Same(a0, c0) && Same(a1, c1))
                {
                    return SetComparisonResult.Equal;
                }
                if (Same(lo, a0) && Same(hi, a1))
                {
                    return SetComparisonResult.Subset;
                }
                if (Same(lo, c0) && Same(hi, c1))
                {
                    return SetComparisonResult.Superset;
                }
                return SetComparisonResult.Overlap;
            }
            var ww = o1 - o2;
            var b = d1.DotProduct(d2);
            var d = d1.DotProduct(ww);
            var e = d2.DotProduct(ww);
            var denom = 1 - b * b;
            var s = (b * e - d) / denom;
            var t = (e - b * d) / denom;
            var p1 = l1.RawPoint(s);
            var p2 = l2.RawPoint(t);
            if (p1.DistanceTo(p2) > Tol || !InRange(l1, s, Tol) || !InRange(l2, t, Tol))
            {
                return SetComparisonResult.Disjoint;
            }
            if (l1.Bound)
            {
                s = Math.Max(l1.T0, Math.Min(l1.T1, s));
                p1 = l1.RawPoint(s);
            }
            results.Append(new IntersectionResult { XYZPoint = p1, Parameter = s, UVPoint = new UV(s, t) });
            return SetComparisonResult.Overlap;
        }

        /// <summary>Parameters of the closest points of two lines, each kept within its bounds if bound.</summary>
        public static void LineClosest(Line l1, Line l2, out double s, out double t)
        {
            var d1 = l1.Direction;
            var d2 = l2.Direction;
            var w = l1.RawPoint(0) - l2.RawPoint(0);
            var b = d1.DotProduct(d2);
            var d = d1.DotProduct(w);
            var e = d2.DotProduct(w);
            var denom = 1 - b * b;
            if (denom < 1e-12)
            {
                // Parallel: any pair will do; take the middle of the overlap seen from l1.
                s = l1.Bound ? (l1.T0 + l1.T1) / 2 : 0;
                t = l2.Project(l1.RawPoint(s)).Parameter;
                s = l1.Project(l2.RawPoint(t)).Parameter;
                return;
            }
            s = (b * e - d) / denom;
            t = (e - b * d) / denom;
            for (var k = 0; k < 3; k++)
            {
                // Clamp one, re-solve the other, until both lie within their bounds.
                if (l1.Bound && (s < l1.T0 || s > l1.T1))
                {
                    s = System.Math.Max(l1.T0, System.Math.Min(l1.T1, s));
                    t = l2.Project(l1.RawPoint(s)).Parameter;
                }
                if (l2.Bound && (t < l2.T0 || t > l2.T1))
                {
                    t = System.Math.Max(l2.T0, System.Math.Min(l2.T1, t));
                    s = l1.Project(l2.RawPoint(t)).Parameter;
                }
            }
        }

        public static SetComparisonResult LineArc(Line line, Arc arc, IntersectionResultArray results, bool arcIsThis)
        {
            var list = new List<IntersectionResult>();
            var o = line.RawPoint(0);
            var dir = line.Direction;
            var c = arc.Center;
            var nrm = arc.Normal;
            var r = arc.Radius;
            var candidates = new List<double>();
            var denom = dir.DotProduct(nrm);
            if (Math.Abs(denom) > 1e-9)
            {
                var t = (c - o).DotProduct(nrm) / denom;
                if (Math.Abs(line.RawPoint(t).DistanceTo(c) - r) <= Tol)
                {
                    candidates.Add(t);
                }
            }
            else
            {
                if (Math.Abs((o - c).DotProduct(nrm)) > Tol)
                {
                    return SetComparisonResult.Disjoint;
                }
                var w = o - c;
                var wd = w.DotProduct(dir);
                var disc = wd * wd - (w.DotProduct(w) - r * r);
                var foot = line.RawPoint(-wd);
                var footDist = foot.DistanceTo(c);
                if (Math.Abs(footDist - r) <= Tol)
                {
                    candidates.Add(-wd);
                }
                else if (disc > 0)
                {
                    var sq = Math.Sqrt(disc);
                    candidates.Add(-wd - sq);
                    candidates.Add(-wd + sq);
                }
            }
            foreach (var t in candidates)
            {
                if (!InRange(line, t, Tol))
                {
                    continue;
                }
                var p = line.RawPoint(t);
                var angle = arc.AngleOf(p);
                if (!arc.ContainsAngle(angle, Tol))
                {
                    continue;
                }
                if (arcIsThis)
                {
                    Add(list, p, angle, t);
                }
                else
                {
                    Add(list, p, t, angle);
                }
            }
            return Finish(list, results);
        }

        public static SetComparisonResult General(Curve c1, Curve c2, IntersectionResultArray results)
        {
            var list = new List<IntersectionResult>();
            var s1 = Samples(c1, c2);
            var s2 = Samples(c2, c1);
            for (var i = 0; i + 1 < s1.Count; i++)
            {
                for (var j = 0; j + 1 < s2.Count; j++)
                {
                    var pa = c1.RawPoint(s1[i]);
                    var pb = c1.RawPoint(s1[i + 1]);
                    var qa = c2.RawPoint(s2[j]);
                    var qb = c2.RawPoint(s2[j + 1]);
                    SegmentClosest(pa, pb, qa, qb, out var u, out var v);
                    var gap = (pa + (pb - pa) * u).DistanceTo(qa + (qb - qa) * v);
                    var span = Math.Max(pa.DistanceTo(pb), qa.DistanceTo(qb));
                    if (gap > span * 0.25 + Tol)
                    {
                        continue;
                    }
                    var s = s1[i] + (s1[i + 1] - s1[i]) * u;
                    var t = s2[j] + (s2[j + 1] - s2[j]) * v;
                    if (Refine(c1, c2, ref s, ref t) && InRange(c1, s, 1e-9) && InRange(c2, t, 1e-9))
                    {
                        Add(list, c1.RawPoint(s), s, t);
                    }
                }
            }
            return Finish(list, results);
        }

        private static List<double> Samples(Curve c, Curve other)
        {
            double a;
            double b;
            if (!c.Bound && !c.IsCyclic)
            {
                // An unbound line: sample the stretch that faces the other curve.
                var pts = other.Tessellate();
                var ts = pts.Select(p => c.Project(p).Parameter).ToList();
                a = ts.Min() - 1;
                b = ts.Max() + 1;
            }
            else
            {
                c.GetDomain(out a, out b);
            }
            var n = c is Line ? 1 : Math.Max(16, c.TessellationCount(a, b) * 2);
            var list = new List<double>();
            for (var i = 0; i <= n; i++)
            {
                list.Add(a + (b - a) * i / n);
            }
            return list;
        }

        private static bool Refine(Curve c1, Curve c2, ref double s, ref double t)
        {
            // Gauss-Newton on F(s, t) = C1(s) - C2(t).
            for (var k = 0; k < 50; k++)
            {
                var f = c1.RawPoint(s) - c2.RawPoint(t);
                if (f.GetLength() <= 1e-12)
                {
                    break;
                }
                var ja = c1.RawD1(s);
                var jb = -c2.RawD1(t);
                var a11 = ja.DotProduct(ja);
                var a12 = ja.DotProduct(jb);
                var a22 = jb.DotProduct(jb);
                var b1 = -ja.DotProduct(f);
                var b2 = -jb.DotProduct(f);
                var det = a11 * a22 - a12 * a12;
                if (Math.Abs(det) < 1e-300)
                {
                    break;
                }
                s += (b1 * a22 - b2 * a12) / det;
                t += (a11 * b2 - a12 * b1) / det;
            }
            return c1.RawPoint(s).DistanceTo(c2.RawPoint(t)) <= Tol;
        }

        internal static void SegmentClosest(XYZ p1, XYZ q1, XYZ p2, XYZ q2, out double s, out double t)
        {
            var d1 = q1 - p1;
            var d2 = q2 - p2;
            var r = p1 - p2;
            var a = d1.DotProduct(d1);
            var e = d2.DotProduct(d2);
            var f = d2.DotProduct(r);
            if (a <= 1e-18 && e <= 1e-18)
            {
                s = t = 0;
                return;
            }
            if (a <= 1e-18)
            {
                s = 0;
                t = Clamp(f / e);
                return;
            }
            var c = d1.DotProduct(r);
            if (e <= 1e-18)
            {
                t = 0;
                s = Clamp(-c / a);
                return;
            }
            var b = d1.DotProduct(d2);
            var denom = a * e - b * b;
            s = denom > 1e-18 ? Clamp((b * f - c * e) / denom) : 0;
            t = (b * s + f) / e;
            if (t < 0)
            {
                t = 0;
                s = Clamp(-c / a);
            }
            else if (t > 1)
            {
                t = 1;
                s = Clamp((b - c) / a);
            }
        }

        private static double Clamp(double x) => x < 0 ? 0 : x > 1 ? 1 : x;
    }
}
