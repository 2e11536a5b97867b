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

        public double GetLength() => Math.Sqrt(U * U + V * V);

        public bool IsZeroLength() => GetLength() <= 1e-9;

        public override string ToString() =>
            string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F9}, {1:F9})", U, V);
    }
}
