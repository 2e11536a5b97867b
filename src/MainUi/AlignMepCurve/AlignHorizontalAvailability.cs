/*
 * Enables the horizontal alignment command only when at least one document is open and the active
 * graphical view is a floor plan or ceiling plan; any other view type returns false.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;

namespace MainUi.AlignMepCurve {
    /// <summary>
    /// 自定义用户界面的可用性，用于决定命令按钮可用状态
    /// </summary>
    public sealed class AlignHorizontalAvailability : IExternalCommandAvailability {
        /// <summary>
        /// 是否可用
        /// </summary>
        public bool IsCommandAvailable(UIApplication uiApp, CategorySet selectedCategories) {
            if (uiApp.Application.Documents.Size > 0) {
                // Only the active view is checked; the selected categories passed in are ignored.
                ViewType viewType = uiApp.ActiveUIDocument.ActiveGraphicalView.ViewType;
                if (viewType == ViewType.FloorPlan
                    || viewType == ViewType.CeilingPlan) {
                    return true;
                } else {
                    return false;
                }
            }
            return false;
        }
    }
}
