// Stand-in for the host's Autodesk.Revit.DB.CurveElement, ModelCurve and ModelLine (RevitAPI): a curve drawn
// on a sketch plane.
namespace Autodesk.Revit.DB
{
    public class CurveElement : Element
    {
        internal CurveElement()
        {
        }

        public SketchPlane SketchPlane
        {
            get { return Document?.GetElement(SketchPlaneId) as SketchPlane; }
        }

        internal ElementId SketchPlaneId { get; set; } = ElementId.InvalidElementId;
    }

    public class ModelCurve : CurveElement
    {
        internal ModelCurve()
        {
        }

        /// <summary>Draws a model curve on a sketch plane: a ModelLine for a line, else a ModelCurve.</summary>
        internal static ModelCurve Draw(Document document, Curve curve, SketchPlane sketchPlane)
        {
            if (curve == null || sketchPlane == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(curve == null ? nameof(curve) : nameof(sketchPlane));
            }
            ModelCurve modelCurve = curve is Line ? new ModelLine() : new ModelCurve();
            modelCurve.Location = new LocationCurve(curve);
            modelCurve.SketchPlaneId = sketchPlane.Id;
            document.AddElement(modelCurve);
            modelCurve.Category = document.GetCategory(BuiltInCategory.OST_Lines);
            return modelCurve;
        }
    }

    public class ModelLine : ModelCurve
    {
        internal ModelLine()
        {
        }
    }
}
