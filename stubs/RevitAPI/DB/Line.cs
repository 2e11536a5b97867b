// Stand-in for the host's Autodesk.Revit.DB.Line (RevitAPI).
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class Line : Curve
    {
        internal const double ShortCurveTolerance = 1.0 / 256.0;

        private XYZ origin;
        private XYZ direction;

        private Line(XYZ origin, XYZ direction, double t0, double t1, bool bound)
            : base(t0, t1, bound)
        {
            this.origin = origin;
            this.direction = direction;
        }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            if (endpoint1 == null || endpoint2 == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(endpoint1 == null ? nameof(endpoint1) : nameof(endpoint2));
            }
            var v = endpoint2 - endpoint1;
            var length = v.GetLength();
            if (length < ShortCurveTolerance)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("Curve length is too small for Revit's tolerance (as identified by Application.ShortCurveTolerance).");
            }
            return new Line(endpoint1, v / length, 0, length, true);
        }

        public static Line CreateUnbound(XYZ origin, XYZ direction)
        {
            // A null direction gives a NullReferenceException here and a null origin is taken as
            // is, where the host throws its ArgumentNullException for either.
            if (direction.IsZeroLength())
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The direction is zero length.");
            }
            return new Line(origin, direction.Normalize(), double.NegativeInfinity, double.PositiveInfinity, false);
        }

        public XYZ Origin => Bound ? RawPoint(T0) : origin;

        public XYZ Direction => direction;

        public override double Length => Bound ? T1 - T0 : double.PositiveInfinity;

        internal override XYZ RawPoint(double t) => origin + direction * t;

        internal override XYZ RawD1(double t) => direction;

        internal override XYZ RawD2(double t) => XYZ.Zero;

        internal override Curve TransformedCore(Transform transform)
        {
            var o = transform.OfPoint(origin);
            var d = transform.OfVector(direction);
            var s = d.GetLength();
            return new Line(o, d / s, T0 * s, T1 * s, Bound) { Reference = Reference };
        }

        internal override Curve ReversedCore() => CreateBound(GetEndPoint(1), GetEndPoint(0));

        public override IntersectionResult Project(XYZ point)
        {
            var t = (point - origin).DotProduct(direction);
            if (Bound)
            {
                t = Math.Max(T0, Math.Min(T1, t));
            }
            var p = RawPoint(t);
            return new IntersectionResult { XYZPoint = p, Parameter = t, Distance = p.DistanceTo(point) };
        }

        public override IList<XYZ> Tessellate()
        {
            if (!Bound)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The curve is unbound.");
            }
            return new List<XYZ> { GetEndPoint(0), GetEndPoint(1) };
        }
    }
}
