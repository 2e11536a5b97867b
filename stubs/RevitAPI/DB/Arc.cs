// Stand-in for the host's Autodesk.Revit.DB.Arc (RevitAPI).
using System;

namespace Autodesk.Revit.DB
{
    public class Arc : Curve
    {
        private Arc(XYZ center, double radius, XYZ xDirection, XYZ yDirection, double t0, double t1)
            : base(t0, t1, true)
        {
            Center = center;
            Radius = radius;
            XDirection = xDirection;
            YDirection = yDirection;
            if (t1 - t0 >= 2 * Math.PI - 1e-9)
            {
                T0 = 0;
                T1 = 2 * Math.PI;
                Bound = false;
            }
        }

        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            // Circumcentre of the triangle end0, pointOnArc, end1.
            var a = pointOnArc - end0;
            var b = end1 - end0;
            var n = a.CrossProduct(b);
            var nn = n.DotProduct(n);
            if (nn < 1e-18)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The points are collinear.");
            }
            var c = end0 + (n.CrossProduct(a) * b.DotProduct(b) + b.CrossProduct(n) * a.DotProduct(a)) / (2 * nn);
            var radius = c.DistanceTo(end0);
            var normal = n.Normalize();
            var x = (end0 - c).Normalize();
            var y = normal.CrossProduct(x);
            var end = x.AngleOnPlaneTo(end1 - c, normal);
            return new Arc(c, radius, x, y, 0, end);
        }

        public static Arc Create(Plane plane, double radius, double startAngle, double endAngle) =>
            Create(plane.Origin, radius, startAngle, endAngle, plane.XVec, plane.YVec);

        /// <summary>
        /// Revit expects xAxis and yAxis to be unit length and orthogonal and throws otherwise, but
        /// this stub normalizes them and never checks that they are perpendicular.
        /// </summary>
        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            if (endAngle <= startAngle)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The end angle must be greater than the start angle.");
            }
            if (radius <= 0)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException(nameof(radius));
            }
            return new Arc(center, radius, xAxis.Normalize(), yAxis.Normalize(), startAngle, endAngle);
        }

        public XYZ Center { get; private set; }

        public double Radius { get; private set; }

        public XYZ XDirection { get; private set; }

        public XYZ YDirection { get; private set; }

        public XYZ Normal => XDirection.CrossProduct(YDirection).Normalize();

        public override bool IsCyclic => true;

        internal override double Period => 2 * Math.PI;

        public override double Length => Radius * (T1 - T0);

        internal override XYZ RawPoint(double t) => Center + (XDirection * Math.Cos(t) + YDirection * Math.Sin(t)) * Radius;

        internal override XYZ RawD1(double t) => (XDirection * -Math.Sin(t) + YDirection * Math.Cos(t)) * Radius;

        internal override XYZ RawD2(double t) => (XDirection * -Math.Cos(t) + YDirection * -Math.Sin(t)) * Radius;

        internal override Curve TransformedCore(Transform transform)
        {
            var x = transform.OfVector(XDirection);
            var s = x.GetLength();
            var arc = new Arc(transform.OfPoint(Center), Radius * s, x / s, transform.OfVector(YDirection) / s, T0, T1)
            {
                Reference = Reference,
            };
            arc.Bound = Bound;
            return arc;
        }

        internal override Curve ReversedCore() => new Arc(Center, Radius, XDirection, -YDirection, -T1, -T0);

        internal double AngleOf(XYZ point)
        {
            var v = point - Center;
            var angle = Math.Atan2(v.DotProduct(YDirection), v.DotProduct(XDirection));
            while (angle < T0 - 1e-12)
            {
                angle += 2 * Math.PI;
            }
            while (angle >= T0 + 2 * Math.PI)
            {
                angle -= 2 * Math.PI;
            }
            return angle;
        }

        internal bool ContainsAngle(double angle, double tolerance)
        {
            if (!Bound)
            {
                return true;
            }
            var a = angle;
            var eps = tolerance / Radius;
            return a <= T1 + eps || a >= T0 + 2 * Math.PI - eps;
        }

        internal override int TessellationCount(double a, double b) => Math.Max(4, (int)Math.Ceiling((b - a) / (Math.PI / 36)));

        public override IntersectionResult Project(XYZ point)
        {
            var v = point - Center;
            var inPlane = v - Normal * v.DotProduct(Normal);
            double t;
            if (inPlane.IsZeroLength())
            {
                t = T0;
            }
            else
            {
                t = AngleOf(point);
                if (Bound && t > T1)
                {
                    var d0 = RawPoint(T0).DistanceTo(point);
                    var d1 = RawPoint(T1).DistanceTo(point);
                    t = d0 <= d1 ? T0 : T1;
                }
            }
            var p = RawPoint(t);
            return new IntersectionResult { XYZPoint = p, Parameter = t, Distance = p.DistanceTo(point) };
        }
    }
}
