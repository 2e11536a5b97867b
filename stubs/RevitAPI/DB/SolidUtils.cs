// Stand-in for the host's Autodesk.Revit.DB.SolidUtils (RevitAPI).
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class SolidUtils
    {
        public static Solid Clone(Solid solid) =>
            new Solid(solid.FaceList.Select(f => f.WithPolys(f.Polys.Select(p => p.ToList()).ToList()))) { Parts = solid.Parts };

        public static Solid CreateTransformed(Solid solid, Transform transform) => solid.Transformed(transform);
    }
}
