// Stand-in for the host's Autodesk.Revit.DB.ReferenceIntersector (RevitAPI).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ReferenceIntersector : APIObject
    {
        private readonly ElementFilter filter;
        private readonly FindReferenceTarget target;
        private readonly View3D view;

        public ReferenceIntersector(ElementFilter filter, FindReferenceTarget targetType, View3D view3d)
        {
            this.filter = filter;
            target = targetType;
            view = view3d;
        }

        /// <summary>
        /// Find never reads this property, so linked models are never searched here. In Revit,
        /// setting it to true also returns hits inside linked models.
        /// </summary>
        public bool FindReferencesInRevitLinks { get; set; }

        public ReferenceWithContext FindNearest(XYZ origin, XYZ direction) =>
            Find(origin, direction).FirstOrDefault();

        /// <summary>Casts a ray through the solids of the view's document: every face hit, nearest first.</summary>
        public IList<ReferenceWithContext> Find(XYZ origin, XYZ direction)
        {
            var hits = new List<ReferenceWithContext>();
            var ray = Line.CreateBound(origin, origin + direction.Normalize() * 1e5);
            var options = new Options { ComputeReferences = true, DetailLevel = ViewDetailLevel.Fine };
            foreach (var element in new FilteredElementCollector(view.Document).WherePasses(filter))
            {
                var geometry = element.get_Geometry(options);
                if (geometry == null)
                {
                    continue;
                }
                foreach (var solid in Solids(geometry))
                {
                    foreach (var face in solid.FaceList)
                    {
                        foreach (var (point, t) in face.CurveHits(ray))
                        {
                            // Every target except Element gives a face reference here. In Revit,
                            // Edge and Curve targets give references to edges and curves.
                            var type = target == FindReferenceTarget.Element
                                ? ElementReferenceType.REFERENCE_TYPE_NONE
                                : ElementReferenceType.REFERENCE_TYPE_SURFACE;
                            var reference = new Reference(element.Id, type, target == FindReferenceTarget.Element ? null : face)
                            {
                                GlobalPoint = point,
                                UVPoint = face.Project(point)?.UVPoint,
                            };
                            hits.Add(new ReferenceWithContext(reference, t));
                        }
                    }
                }
            }
            return hits.OrderBy(h => h.Proximity).ToList();
        }

        private static IEnumerable<Solid> Solids(GeometryElement geometry)
        {
            foreach (var obj in geometry)
            {
                if (obj is Solid solid)
                {
                    yield return solid;
                }
                else if (obj is GeometryInstance instance)
                {
                    foreach (var inner in Solids(instance.GetInstanceGeometry()))
                    {
                        yield return inner;
                    }
                }
            }
        }
    }
}
