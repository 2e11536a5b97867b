// Stand-in for the host's Autodesk.Revit.DB.Ellipse (RevitAPI).
using System;

namespace Autodesk.Revit.DB
{
    public class Ellipse : Curve
    {
        private Ellipse(XYZ center, double radiusX, double radiusY, XYZ xDirection, XYZ yDirection, double t0, double t1)
            : base(t0, t1, true)
        {
            Center = center;
            RadiusX = radiusX;
            RadiusY = radiusY;
            XDirection = xDirection;
            YDirection = yDirection;
            if (t1 - t0 >= 2 * Math.PI - 1e-9)
            {
                T0 = 0;
                T1 = 2 * Math.PI;
                Bound = false;
            }
        }

        public static Curve CreateCurve(XYZ center, double xRadius, double yRadius, XYZ xAxis, XYZ yAxis, double startParameter, double endParameter)
        {
            if (xRadius <= 0 || yRadius <= 0)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException("The radii must be positive.");
            }
            if (Math.Abs(xRadius - yRadius) <= 1e-9 * Math.Max(xRadius, yRadius))
            {
                // Equal radii give a circular arc, as the host does.
                return Arc.Create(center, xRadius, startParameter, endParameter, xAxis, yAxis);
            }
            return new Ellipse(center, xRadius, yRadius, xAxis.Normalize(), yAxis.Normalize(), startParameter, endParameter);
        }

        public XYZ Center { get; private set; }

        public double RadiusX { get; private set; }

        public double RadiusY { get; private set; }

        public XYZ XDirection { get; private set; }

        public XYZ YDirection { get; private set; }

        public XYZ Normal => XDirection.CrossProduct(YDirection).Normalize();

        public override bool IsCyclic => true;

        internal override double Period => 2 * Math.PI;

        internal override XYZ RawPoint(double t) => Center + XDirection * (RadiusX * Math.Cos(t)) + YDirection * (RadiusY * Math.Sin(t));

        internal override XYZ RawD1(double t) => XDirection * (-RadiusX * Math.Sin(t)) + YDirection * (RadiusY * Math.Cos(t));

        internal override XYZ RawD2(double t) => XDirection * (-RadiusX * Math.Cos(t)) + YDirection * (-RadiusY * Math.Sin(t));

        internal override Curve TransformedCore(Transform transform)
        {
            var x = transform.OfVector(XDirection);
            var s = x.GetLength();
            var e = new Ellipse(transform.OfPoint(Center), RadiusX * s, RadiusY * s, x / s, transform.OfVector(YDirection) / s, T0, T1)
            {
                Reference = Reference,
            };
            e.Bound = Bound;
            return e;
        }

        internal override Curve ReversedCore() => new Ellipse(Center, RadiusX, RadiusY, XDirection, -YDirection, -T1, -T0);
    }
}
