// Stand-in helper of the host's curved faces (RevitAPI): a face of revolution or sweep kept as its facets.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    internal sealed class FacetedFace : Face
    {
        internal FacetedFace(List<List<XYZ>> polys)
        {
            Polys = polys;
        }

        internal override Face WithPolys(List<List<XYZ>> polys) => new FacetedFace(polys);

        internal override Face Transformed(Transform transform) =>
            new FacetedFace(Polys.Select(p => PolyMath.Transform(p, transform)).ToList());

        internal override UV UVOf(XYZ point) => UV.Zero;
    }
}
