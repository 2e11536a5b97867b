/*
 * Enables a command only when a document is open and the active view is a floor or ceiling plan.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace TestCmd
{
    public sealed class AlignHorizontalAvailability : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication uiApp, CategorySet selectedCategories)
        {
            // With no document open there is no active view to inspect.
            if (uiApp.Application.Documents.Size > 0)
            {
                var viewType = uiApp.ActiveUIDocument.ActiveGraphicalView.ViewType;
                return viewType == ViewType.FloorPlan || viewType == ViewType.CeilingPlan;
            }

            return false;
        }
    }
}
