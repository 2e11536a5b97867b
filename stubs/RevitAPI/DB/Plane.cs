// Stand-in for the host's Autodesk.Revit.DB.Plane (RevitAPI).
namespace Autodesk.Revit.DB
{
    public class Plane : Surface
    {
        private Plane(XYZ origin, XYZ xVec, XYZ yVec)
        {
            Origin = origin;
            XVec = xVec;
            YVec = yVec;
            Normal = xVec.CrossProduct(yVec).Normalize();
        }

        public XYZ Origin { get; }

        public XYZ Normal { get; }

        public XYZ XVec { get; }

        public XYZ YVec { get; }

        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            if (normal.IsZeroLength())
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The normal is zero length.");
            }
            var n = normal.Normalize();
            // The host's arbitrary-axis rule: X is Z x n, or Y x n when n is almost Z.
            var x = (System.Math.Abs(n.X) < 1.0 / 64 && System.Math.Abs(n.Y) < 1.0 / 64)
                ? XYZ.BasisY.CrossProduct(n).Normalize()
                : XYZ.BasisZ.CrossProduct(n).Normalize();
            return new Plane(origin, x, n.CrossProduct(x));
        }

        public static Plane CreateByThreePoints(XYZ point1, XYZ point2, XYZ point3)
        {
            var a = point2 - point1;
            var n = a.CrossProduct(point3 - point1);
            if (n.IsZeroLength())
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The points are collinear.");
            }
            var x = a.Normalize();
            return new Plane(point1, x, n.Normalize().CrossProduct(x));
        }

        public static Plane CreateByOriginAndBasis(XYZ origin, XYZ basisX, XYZ basisY)
        {
            var x = basisX.Normalize();
            var y = basisY.Normalize();
            if (System.Math.Abs(x.DotProduct(y)) > 1e-9)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The basis vectors are not orthogonal.");
            }
            return new Plane(origin, x, y);
        }

        internal override XYZ EvaluateCore(UV uv) => Origin + XVec * uv.U + YVec * uv.V;

        internal override UV ProjectCore(XYZ point)
        {
            var v = point - Origin;
            return new UV(v.DotProduct(XVec), v.DotProduct(YVec));
        }
    }
}
