// Stand-in for the host's Autodesk.Revit.DB.Transform (RevitAPI).
using System;

namespace Autodesk.Revit.DB
{
    public class Transform : APIObject
    {
        public Transform(Transform source)
        {
            Origin = source.Origin;
            BasisX = source.BasisX;
            BasisY = source.BasisY;
            BasisZ = source.BasisZ;
        }

        private Transform(XYZ origin, XYZ x, XYZ y, XYZ z)
        {
            Origin = origin;
            BasisX = x;
            BasisY = y;
            BasisZ = z;
        }

        public XYZ Origin { get; set; }

        public XYZ BasisX { get; set; }

        public XYZ BasisY { get; set; }

        public XYZ BasisZ { get; set; }

        public static Transform Identity => new Transform(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);

        public static Transform CreateTranslation(XYZ vector) => new Transform(vector, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);

        public static Transform CreateRotation(XYZ axis, double angle) => CreateRotationAtPoint(axis, angle, XYZ.Zero);

        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            var a = axis.Normalize();
            XYZ Rot(XYZ v)
            {
                // Rodrigues' rotation formula.
                var c = Math.Cos(angle);
                var s = Math.Sin(angle);
                return v * c + a.CrossProduct(v) * s + a * (a.DotProduct(v) * (1 - c));
            }
            var bx = Rot(XYZ.BasisX);
            var by = Rot(XYZ.BasisY);
            var bz = Rot(XYZ.BasisZ);
            var o = origin - Rot(origin);
            return new Transform(o, bx, by, bz);
        }

        public static Transform CreateReflection(Plane plane)
        {
            var n = plane.Normal.Normalize();
            XYZ Ref(XYZ v) => v - n * (2 * n.DotProduct(v));
            var o = n * (2 * n.DotProduct(plane.Origin));
            return new Transform(o, Ref(XYZ.BasisX), Ref(XYZ.BasisY), Ref(XYZ.BasisZ));
        }

        public XYZ OfPoint(XYZ point) => Origin + OfVector(point);

        public XYZ OfVector(XYZ vec) => BasisX * vec.X + BasisY * vec.Y + BasisZ * vec.Z;

        /// <summary>
        /// Determinant and IsTranslation are internal in this stub, unlike RevitAPI, where
        /// Transform exposes both as public properties.
        /// </summary>
        internal double Determinant => BasisX.TripleProduct(BasisY, BasisZ);

        public double Scale => Math.Pow(Math.Abs(Determinant), 1.0 / 3.0);

        public bool IsIdentity => IsTranslation && Origin.IsAlmostEqualTo(XYZ.Zero);

        internal bool IsTranslation =>
            BasisX.IsAlmostEqualTo(XYZ.BasisX) && BasisY.IsAlmostEqualTo(XYZ.BasisY) && BasisZ.IsAlmostEqualTo(XYZ.BasisZ);

        public Transform Inverse
        {
            get
            {
                var det = Determinant;
                if (Math.Abs(det) < 1e-300)
                {
                    throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transform is not invertible.");
                }
                // Rows of the inverse of the matrix whose columns are the bases.
                var r0 = BasisY.CrossProduct(BasisZ) / det;
                var r1 = BasisZ.CrossProduct(BasisX) / det;
                var r2 = BasisX.CrossProduct(BasisY) / det;
                var bx = new XYZ(r0.X, r1.X, r2.X);
                var by = new XYZ(r0.Y, r1.Y, r2.Y);
                var bz = new XYZ(r0.Z, r1.Z, r2.Z);
                var o = new XYZ(-r0.DotProduct(Origin), -r1.DotProduct(Origin), -r2.DotProduct(Origin));
                return new Transform(o, bx, by, bz);
            }
        }

        public Transform Multiply(Transform right) =>
            new Transform(OfPoint(right.Origin), OfVector(right.BasisX), OfVector(right.BasisY), OfVector(right.BasisZ));

        public static Transform operator *(Transform left, Transform right) => left.Multiply(right);
    }
}
