// Stand-in for the host's Autodesk.Revit.DB.CurveLoop (RevitAPI).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class CurveLoop : IEnumerable<Curve>, IDisposable
    {
        internal const double VertexTolerance = 0.0005233;

        private readonly List<Curve> curves = new List<Curve>();

        public CurveLoop()
        {
        }

        public static CurveLoop Create(IList<Curve> curves)
        {
            var loop = new CurveLoop();
            foreach (var curve in curves)
            {
                loop.Append(curve);
            }
            return loop;
        }

        public void Append(Curve curve)
        {
            if (curve == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(curve));
            }
            if (!curve.IsBound)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The curve is unbound.");
            }
            if (curves.Count > 0 && curves[curves.Count - 1].GetEndPoint(1).DistanceTo(curve.GetEndPoint(0)) > VertexTolerance)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The curve is not contiguous with the end of the loop.");
            }
            curves.Add(curve.Clone());
        }

        public bool IsOpen()
        {
            if (curves.Count == 0)
            {
                return true;
            }
            return curves[curves.Count - 1].GetEndPoint(1).DistanceTo(curves[0].GetEndPoint(0)) > VertexTolerance;
        }

        public void Transform(Transform transform)
        {
            for (var i = 0; i < curves.Count; i++)
            {
                curves[i] = curves[i].CreateTransformed(transform);
            }
        }

        /// <summary>The loop as a polygon (curves tessellated, last point dropped).</summary>
        internal List<XYZ> ToPolygon()
        {
            var points = new List<XYZ>();
            foreach (var curve in curves)
            {
                var pts = curve.Tessellate();
                for (var i = 0; i + 1 < pts.Count; i++)
                {
                    points.Add(pts[i]);
                }
            }
            return points;
        }

        /// <summary>Newell's normal of the loop (not normalized; its length is twice the area).</summary>
        internal static XYZ Newell(IList<XYZ> points)
        {
            double x = 0, y = 0, z = 0;
            for (var i = 0; i < points.Count; i++)
            {
                var a = points[i];
                var b = points[(i + 1) % points.Count];
                x += (a.Y - b.Y) * (a.Z + b.Z);
                y += (a.Z - b.Z) * (a.X + b.X);
                z += (a.X - b.X) * (a.Y + b.Y);
            }
            return new XYZ(x, y, z);
        }

        /// <summary>
        /// Internal in this stub, while Revit's CurveLoop exposes HasPlane as a public method.
        /// </summary>
        internal bool HasPlane()
        {
            var points = ToPolygon();
            var n = Newell(points);
            if (points.Count < 3 || n.IsZeroLength())
            {
                // A single closed curve such as a circle.
                return curves.Count == 1 && (curves[0] is Arc || curves[0] is Ellipse);
            }
            var unit = n.Normalize();
            var o = points[0];
            return points.All(p => Math.Abs((p - o).DotProduct(unit)) <= VertexTolerance);
        }

        public Plane GetPlane()
        {
            if (curves.Count == 1 && curves[0] is Arc arc)
            {
                return Plane.CreateByOriginAndBasis(arc.Center, arc.XDirection, arc.YDirection);
            }
            if (!HasPlane())
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The curve loop is not planar.");
            }
            var points = ToPolygon();
            return Plane.CreateByNormalAndOrigin(Newell(points).Normalize(), points[0]);
        }

        public IEnumerator<Curve> GetEnumerator() => curves.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Empty in this stub, while Revit's Dispose releases the native object behind the loop.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
