// Stand-in for the host's Autodesk.Revit.DB.CylindricalFace (RevitAPI).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class CylindricalFace : Face
    {
        private readonly XYZ radius0;
        private readonly XYZ radius1;

        internal CylindricalFace(XYZ origin, XYZ axis, XYZ radius0, XYZ radius1, List<List<XYZ>> polys)
        {
            Origin = origin;
            Axis = axis.Normalize();
            this.radius0 = radius0;
            this.radius1 = radius1;
            Polys = polys;
        }

        public XYZ Origin { get; }

        public XYZ Axis { get; }

        public XYZ get_Radius(int index) => index == 0 ? radius0 : index == 1 ? radius1 : throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException(nameof(index));

        internal override Face WithPolys(List<List<XYZ>> polys) => new CylindricalFace(Origin, Axis, radius0, radius1, polys);

        internal override Face Transformed(Transform transform) =>
            new CylindricalFace(transform.OfPoint(Origin), transform.OfVector(Axis), transform.OfVector(radius0), transform.OfVector(radius1),
                Polys.Select(p => PolyMath.Transform(p, transform)).ToList());

        internal override UV UVOf(XYZ point)
        {
            var v = point - Origin;
            var r = radius0.GetLength();
            return new UV(Math.Atan2(v.DotProduct(radius1.Normalize()), v.DotProduct(radius0.Normalize())) * r, v.DotProduct(Axis));
        }
    }
}
