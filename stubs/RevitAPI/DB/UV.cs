// Stand-in for the host's Autodesk.Revit.DB.UV (RevitAPI).
using System;

namespace Autodesk.Revit.DB
{
    public class UV
    {
        public UV()
        {
        }

        public UV(double u, double v)
        {
            U = u;
            V = v;
        }

        public double U { get; }

        public double V { get; }

        public static UV Zero => new UV(0, 0);

        public static UV BasisU => new UV(1, 0);

        public static UV BasisV => new UV(0, 1);

        public double this[int idx] => idx == 0 ? U : idx == 1 ? V : throw new ArgumentOutOfRangeException(nameof(idx));

        public UV Add(UV source) => new UV(U + source.U, V + source.V);

        public UV Subtract(UV source) => new UV(U - source.U, V - source.V);

        public UV Multiply(double value) => new UV(U * value, V * value);

        public UV Divide(double value) => new UV(U / value, V / value);

        public UV Negate() => new UV(-U, -V);

        public double DotProduct(UV source) => U * source.U + V * source.V;

        public double CrossProduct(UV source) => U * source.V - V * source.U;

        public double GetLength() => Math.Sqrt(U * U + V * V);

        public UV Normalize()
        {
            var len = GetLength();
            return len < 1e-300 ? new UV(U, V) : new UV(U / len, V / len);
        }

        public bool IsZeroLength() => GetLength() <= 1e-9;

        public bool IsUnitLength() => Math.Abs(GetLength() - 1.0) <= 1e-9;

        public double DistanceTo(UV source) => Subtract(source).GetLength();

        public bool IsAlmostEqualTo(UV source) => IsAlmostEqualTo(source, 1e-9);

        public bool IsAlmostEqualTo(UV source, double tolerance)
        {
            var scale = Math.Max(1.0, Math.Max(GetLength(), source.GetLength()));
            return Subtract(source).GetLength() <= tolerance * scale;
        }

        public double AngleTo(UV source)
        {
            var angle = Math.Atan2(CrossProduct(source), DotProduct(source));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        public static UV operator +(UV left, UV right) => left.Add(right);

        public static UV operator -(UV left, UV right) => left.Subtract(right);

        public static UV operator -(UV source) => source.Negate();

        public static UV operator *(UV left, double value) => left.Multiply(value);

        public static UV operator *(double value, UV right) => right.Multiply(value);

        public static UV operator /(UV left, double value) => left.Divide(value);

        public override string ToString() =>
            string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F9}, {1:F9})", U, V);
    }
}
