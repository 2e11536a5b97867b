// Stand-in for the host's Autodesk.Revit.DB.XYZ (RevitAPI).
using System;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ()
        {
        }

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public static XYZ Zero => new XYZ(0, 0, 0);

        public static XYZ BasisX => new XYZ(1, 0, 0);

        public static XYZ BasisY => new XYZ(0, 1, 0);

        public static XYZ BasisZ => new XYZ(0, 0, 1);

        public double this[int idx]
        {
            get
            {
                switch (idx)
                {
                    case 0: return X;
                    case 1: return Y;
                    case 2: return Z;
                    default: throw new ArgumentOutOfRangeException(nameof(idx));
                }
            }
        }

        public XYZ Add(XYZ source) => new XYZ(X + source.X, Y + source.Y, Z + source.Z);

        public XYZ Subtract(XYZ source) => new XYZ(X - source.X, Y - source.Y, Z - source.Z);

        public XYZ Multiply(double value) => new XYZ(X * value, Y * value, Z * value);

        public XYZ Divide(double value)
        {
            if (Math.Abs(value) < double.Epsilon)
            {
                throw new DivideByZeroException();
            }
            return new XYZ(X / value, Y / value, Z / value);
        }

        public XYZ Negate() => new XYZ(-X, -Y, -Z);

        public double DotProduct(XYZ source) => X * source.X + Y * source.Y + Z * source.Z;

        public XYZ CrossProduct(XYZ source) =>
            new XYZ(Y * source.Z - Z * source.Y, Z * source.X - X * source.Z, X * source.Y - Y * source.X);

        /// <summary>
        /// Internal in this stub, so add-in code cannot call it, unlike the Revit API, where
        /// XYZ.TripleProduct is public.
        /// </summary>
        internal double TripleProduct(XYZ middle, XYZ right) => DotProduct(middle.CrossProduct(right));

        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);

        public XYZ Normalize()
        {
            var len = GetLength();
            return len < 1e-300 ? new XYZ(X, Y, Z) : new XYZ(X / len, Y / len, Z / len);
        }

        public bool IsZeroLength() => GetLength() <= 1e-9;

        public bool IsUnitLength() => Math.Abs(GetLength() - 1.0) <= 1e-9;

        public double DistanceTo(XYZ source) => Subtract(source).GetLength();

        public bool IsAlmostEqualTo(XYZ source) => IsAlmostEqualTo(source, 1e-9);

        public bool IsAlmostEqualTo(XYZ source, double tolerance)
        {
            var scale = Math.Max(1.0, Math.Max(GetLength(), source.GetLength()));
            return Subtract(source).GetLength() <= tolerance * scale;
        }

        public double AngleTo(XYZ source)
        {
            var l = GetLength() * source.GetLength();
            if (l < 1e-300)
            {
                return 0;
            }
            // atan2 of |a x b| and a.b is exact near 0 and PI.
            return Math.Atan2(CrossProduct(source).GetLength(), DotProduct(source));
        }

        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            var n = normal.Normalize();
            var a = Subtract(n.Multiply(DotProduct(n)));
            var b = right.Subtract(n.Multiply(right.DotProduct(n)));
            var angle = Math.Atan2(n.DotProduct(a.CrossProduct(b)), a.DotProduct(b));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        public static XYZ operator +(XYZ left, XYZ right) => left.Add(right);

        public static XYZ operator -(XYZ left, XYZ right) => left.Subtract(right);

        public static XYZ operator -(XYZ source) => source.Negate();

        public static XYZ operator *(XYZ left, double value) => left.Multiply(value);

        public static XYZ operator *(double value, XYZ right) => right.Multiply(value);

        public static XYZ operator /(XYZ left, double value) => left.Divide(value);

        public override string ToString() =>
            string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F9}, {1:F9}, {2:F9})", X, Y, Z);
    }
}
