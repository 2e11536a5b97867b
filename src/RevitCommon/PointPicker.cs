/*
 * Picks one point on the current work plane with the configured snap types and keeps it as the
 * only entry of PickedPoints.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitCommon
{
    public class PointPicker : PointPickerBase
    {
        public PointPicker(UIDocument uiDoc) : base(uiDoc)
        {
            Prompt = @"在当前工作平面上单击拾取一个点";
        }

        protected override bool Pick()
        {
            // Cleared first so no earlier result remains; a null point leaves the list empty.
            PickedPoints.Clear();
            var pt = UiDoc.Selection.PickPoint(SnapTypes, Prompt);
            if (pt != null) PickedPoints.Add(pt);
            return true;
        }
    }
}
