// Stand-in for the host's Autodesk.Revit.DB.DetailCurve (RevitAPI): a curve drawn in one view only.
namespace Autodesk.Revit.DB
{
    public class DetailCurve : CurveElement
    {
        internal DetailCurve()
        {
        }

        /// <summary>Draws a detail curve in a view (Creation's NewDetailCurve).</summary>
        internal static DetailCurve Draw(Document document, View view, Curve curve)
        {
            if (view == null || curve == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(view == null ? nameof(view) : nameof(curve));
            }

            var detailCurve = new DetailCurve { Location = new LocationCurve(curve), OwnerViewId = view.Id };
            document.AddElement(detailCurve);
            detailCurve.Category = document.GetCategory(BuiltInCategory.OST_Lines);
            return detailCurve;
        }
    }
}
