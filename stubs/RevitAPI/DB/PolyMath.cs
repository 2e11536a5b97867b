// Stand-in helper of the host's solid geometry (RevitAPI): polygon math behind Face, Solid and the Boolean utilities.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    internal static class PolyMath
    {
        public const double Eps = 1e-9;

        public static XYZ Newell(IList<XYZ> poly) => CurveLoop.Newell(poly);

        public static double SignedVolume6(IList<XYZ> poly) => Newell(poly).DotProduct(poly[0]);

        public static List<XYZ> Transform(IList<XYZ> poly, Transform t) => poly.Select(t.OfPoint).ToList();

        /// <summary>The polygon run the other way, from the same first vertex.</summary>
        public static List<XYZ> Reverse(IList<XYZ> poly)
        {
            var list = new List<XYZ>();
            for (var i = 0; i < poly.Count; i++)
            {
                list.Add(poly[(poly.Count - i) % poly.Count]);
            }
            return list;
        }

        /// <summary>Clips a polygon to the side where (p - origin).n &lt;= 0; records the cut segment (entry to exit) on the plane.</summary>
        public static List<XYZ> Clip(IList<XYZ> poly, XYZ origin, XYZ n, List<XYZ[]> capSegments)
        {
            var result = new List<XYZ>();
            var count = poly.Count;
            var d = poly.Select(p => (p - origin).DotProduct(n)).ToArray();
            var exits = new List<XYZ>();
            var entries = new List<XYZ>();
            for (var i = 0; i < count; i++)
            {
                var a = poly[i];
                var b = poly[(i + 1) % count];
                var da = d[i];
                var db = d[(i + 1) % count];
                var ina = da <= Eps;
                var inb = db <= Eps;
                if (ina)
                {
                    result.Add(a);
                }
                if (ina && !inb)
                {
                    var p = da >= -Eps ? a : a + (b - a) * (da / (da - db));
                    if (!(da >= -Eps))
                    {
                        result.Add(p);
                    }
                    exits.Add(p);
                }
                else if (!ina && inb)
                {
                    var p = db >= -Eps ? b : a + (b - a) * (da / (da - db));
                    if (!(db >= -Eps))
                    {
                        result.Add(p);
                    }
                    entries.Add(p);
                }
            }
            if (capSegments != null && exits.Count == entries.Count && exits.Count > 0)
            {
                // The clipped polygon runs exit -> next entry along the plane; the cap runs the other way.
                var order = new List<(XYZ p, bool exit, int idx)>();
                // Rebuild traversal order of the crossings.
                var k = 0;
                for (var i = 0; i < count; i++)
                {
                    var ina = d[i] <= Eps;
                    var inb = d[(i + 1) % count] <= Eps;
                    if (ina && !inb)
                    {
                        order.Add((exits[order.Count(o => o.exit)], true, k++));
                    }
                    else if (!ina && inb)
                    {
                        order.Add((entries[order.Count(o => !o.exit)], false, k++));
                    }
                }
                for (var i = 0; i < order.Count; i++)
                {
                    if (!order[i].exit)
                    {
                        continue;
                    }
                    var next = order[(i + 1) % order.Count];
                    if (!next.exit && order[i].p.DistanceTo(next.p) > 1e-9)
                    {
                        capSegments.Add(new[] { next.p, order[i].p });
                    }
                }
            }
            return result;
        }

        /// <summary>Chains oriented segments into closed loops.</summary>
        public static List<List<XYZ>> Chain(List<XYZ[]> segments)
        {
            var loops = new List<List<XYZ>>();
            var left = segments.ToList();
            while (left.Count > 0)
            {
                var seg = left[0];
                left.RemoveAt(0);
                var loop = new List<XYZ> { seg[0] };
                var end = seg[1];
                var guard = 0;
                while (end.DistanceTo(loop[0]) > 1e-7 && guard++ < 100000)
                {
                    var idx = -1;
                    var best = 1e-6;
                    for (var i = 0; i < left.Count; i++)
                    {
                        var dist = left[i][0].DistanceTo(end);
                        if (dist < best)
                        {
                            best = dist;
                            idx = i;
                        }
                    }
                    if (idx < 0)
                    {
                        break;
                    }
                    loop.Add(end);
                    end = left[idx][1];
                    left.RemoveAt(idx);
                }
                if (loop.Count >= 3)
                {
                    loops.Add(loop);
                }
            }
            return loops;
        }

        public static double Area(IList<XYZ> poly) => Newell(poly).GetLength() / 2;

        /// <summary>Solid angle of triangle abc seen from p (Van Oosterom and Strackee).</summary>
        public static double SolidAngle(XYZ p, XYZ a, XYZ b, XYZ c)
        {
            var ra = a - p;
            var rb = b - p;
            var rc = c - p;
            var la = ra.GetLength();
            var lb = rb.GetLength();
            var lc = rc.GetLength();
            var num = ra.DotProduct(rb.CrossProduct(rc));
            var den = la * lb * lc + ra.DotProduct(rb) * lc + ra.DotProduct(rc) * lb + rb.DotProduct(rc) * la;
            return 2 * Math.Atan2(num, den);
        }

        /// <summary>Winding number of the polygon p about a point in its plane (by the plane normal n).</summary>
        public static int Winding2D(IList<XYZ> poly, XYZ point, XYZ n)
        {
            var u = Math.Abs(n.X) < 0.9 ? XYZ.BasisX.CrossProduct(n).Normalize() : XYZ.BasisY.CrossProduct(n).Normalize();
            var v = n.CrossProduct(u);
            double px = point.DotProduct(u), py = point.DotProduct(v);
            var wn = 0;
            for (var i = 0; i < poly.Count; i++)
            {
                var a = poly[i];
                var b = poly[(i + 1) % poly.Count];
                double ax = a.DotProduct(u), ay = a.DotProduct(v), bx = b.DotProduct(u), by = b.DotProduct(v);
                var isLeft = (bx - ax) * (py - ay) - (px - ax) * (by - ay);
                if (ay <= py)
                {
                    if (by > py && isLeft > 0)
                    {
                        wn++;
                    }
                }
                else if (by <= py && isLeft < 0)
                {
                    wn--;
                }
            }
            return wn;
        }

        /// <summary>Distance from a point in the plane to the polygon's boundary.</summary>
        public static double BoundaryDistance(IList<XYZ> poly, XYZ point)
        {
            var best = double.MaxValue;
            for (var i = 0; i < poly.Count; i++)
            {
                var a = poly[i];
                var b = poly[(i + 1) % poly.Count];
                var ab = b - a;
                var len2 = ab.DotProduct(ab);
                var t = len2 < 1e-18 ? 0 : Math.Max(0, Math.Min(1, (point - a).DotProduct(ab) / len2));
                best = Math.Min(best, (a + ab * t).DistanceTo(point));
            }
            return best;
        }
    }
}
