// Stand-in for the host's Autodesk.Revit.DB.SketchPlane (RevitAPI): a plane element on which curves are drawn.
namespace Autodesk.Revit.DB
{
    public class SketchPlane : Element
    {
        private Plane plane;

        internal SketchPlane()
        {
        }

        public static SketchPlane Create(Document document, Plane plane)
        {
            if (document == null || plane == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(document == null ? nameof(document) : nameof(plane));
            }
            var sketchPlane = new SketchPlane { plane = plane };
            document.AddElement(sketchPlane);
            return sketchPlane;
        }

        public Plane GetPlane()
        {
            return plane;
        }

        internal override void ApplyTransform(Transform transform)
        {
            plane = Plane.CreateByOriginAndBasis(transform.OfPoint(plane.Origin), transform.OfVector(plane.XVec), transform.OfVector(plane.YVec));
            base.ApplyTransform(transform);
        }
    }
}
