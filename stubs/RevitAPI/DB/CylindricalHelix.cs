// Stand-in for the host's Autodesk.Revit.DB.CylindricalHelix (RevitAPI).
using System;

namespace Autodesk.Revit.DB
{
    public class CylindricalHelix : Curve
    {
        private CylindricalHelix(XYZ basePoint, double radius, XYZ xVector, XYZ zVector, double pitch, double t0, double t1)
            : base(t0, t1, true)
        {
            BasePoint = basePoint;
            Radius = radius;
            XVector = xVector;
            ZVector = zVector;
            Pitch = pitch;
        }

        /// <summary>
        /// Revit rejects an xVector or zVector that is not unit length or not perpendicular, while
        /// this stub normalizes both vectors and never checks the angle between them.
        /// </summary>
        public static CylindricalHelix Create(XYZ basePoint, double radius, XYZ xVector, XYZ zVector, double pitch, double startAngle, double endAngle)
        {
            if (endAngle <= startAngle)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The end angle must be greater than the start angle.");
            }
            return new CylindricalHelix(basePoint, radius, xVector.Normalize(), zVector.Normalize(), pitch, startAngle, endAngle);
        }

        public XYZ BasePoint { get; private set; }

        public double Radius { get; private set; }

        public XYZ XVector { get; private set; }

        public XYZ ZVector { get; private set; }

        public XYZ YVector => ZVector.CrossProduct(XVector);

        public double Pitch { get; private set; }

        public bool IsRightHanded => Pitch >= 0;

        public double Height => Math.Abs(Pitch) * (T1 - T0) / (2 * Math.PI);

        internal override XYZ RawPoint(double t) =>
            BasePoint + (XVector * Math.Cos(t) + YVector * Math.Sin(t)) * Radius + ZVector * (Pitch * t / (2 * Math.PI));

        internal override XYZ RawD1(double t) =>
            (XVector * -Math.Sin(t) + YVector * Math.Cos(t)) * Radius + ZVector * (Pitch / (2 * Math.PI));

        internal override XYZ RawD2(double t) => (XVector * -Math.Cos(t) + YVector * -Math.Sin(t)) * Radius;

        internal override Curve TransformedCore(Transform transform)
        {
            var x = transform.OfVector(XVector);
            var s = x.GetLength();
            return new CylindricalHelix(transform.OfPoint(BasePoint), Radius * s, x / s, transform.OfVector(ZVector) / s, Pitch * s, T0, T1)
            {
                Reference = Reference,
            };
        }

        internal override Curve ReversedCore()
        {
            // Walk the same points backwards: t -> -t with the Y side and the axis turned over.
            return new CylindricalHelix(BasePoint, Radius, XVector, -ZVector, Pitch, -T1, -T0);
        }
    }
}
