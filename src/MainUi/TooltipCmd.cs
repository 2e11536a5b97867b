/*
 * Toggles a floating tooltip window that describes the element under the mouse cursor. Opening the
 * window registers an Idling handler, which on each idle pass casts a ray through the cursor's
 * world position into the default 3D view and writes the nearest element's description into the
 * window. A second run of the command unregisters the handler and closes the window.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Common;
using MessageBox = System.Windows.MessageBox;
using StackPanel = System.Windows.Controls.StackPanel;
using System.Windows.Forms;
using System.Windows;
using RevitCommon;
using UiCommon;
using Cursor = System.Windows.Forms.Cursor;
using Point = System.Drawing.Point;


namespace MainUi
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.ReadOnly)]
    public class TooltipCmd : RevitCommon.CommandBase
    {
        /// <summary>
        /// The static field is shared between the toggle and the idling handler, and null means the
        /// tooltip is off.
        /// </summary>
        static ToolTipWindow w;

        protected override Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            ToggleTooltip();
            return Result.Succeeded;
        }

        void ToggleTooltip()
        {
            if (w == null)
            {
                w = new ToolTipWindow();
                w.Show();
                RevitEventManager.RegisterIdling(OnShowTooltip);
            }
            else
            {
                RevitEventManager.UnregisterIdling(OnShowTooltip);
                w.Close();
                w = null;
            }
        }

        static void OnShowTooltip(object sender, IdlingEventArgs e)
        {
            var uiApp = sender as UIApplication;
            var uiDoc = uiApp.ActiveUIDocument;
            // With no active document, or once the window has been closed, the handler detaches
            // itself from Idling and leaves the window unchanged.
            if (uiDoc == null || !w.IsLoaded)
            {
                uiApp.Idling -= OnShowTooltip;
                return;
            }

            var doc = uiDoc.Document;
            var view = doc.ActiveView;
            var p = Cursor.Position;
            var wpos = view.ScreenToWorld(p);
            var view3d = ViewUtils.GetDefaultView3d(doc);
            var t = view.ViewDirection;
            // The ray starts 1000 units along the view direction from the cursor point and is cast
            // back along -t, so it finds the nearest element in front of the cursor in the default
            // 3D view, skipping roofs because the category filter is inverted.
            var from = wpos + 1000 * t;
            var e1 = new ElementCategoryFilter(BuiltInCategory.OST_Roofs, true);
            var ri = new ReferenceIntersector(e1, FindReferenceTarget.Element, view3d);
            var rc = ri.FindNearest(from, -t);
            var text = "Element not found";
            if (rc != null)
            {
                var ra = rc.GetReference();
                var elem = doc.GetElement(ra);
                text = TooltipInfo(elem);
            }

            // open tooltip window
            w.Left = p.X + 10;
            w.Top = p.Y;
            w.SetText(text);
        }

        static string TooltipInfo(Element e)
        {
            if (e == null)
            {
                return "<null>";
            }

            var fi = e as FamilyInstance;
            var type = e.GetType().Name;
            var cat = (e.Category == null) ? string.Empty : e.Category.Name + " ";
            var fam = (fi == null) ? string.Empty : fi.Symbol.Family.Name + " ";
            // The type name is left out when it matches the element name, so it is not printed
            // twice.
            var sym = (fi == null || e.Name.Equals(fi.Symbol.Name)) ? string.Empty : fi.Symbol.Name + " ";
            // For a wall that is not a family instance, with id 1234 and name "Generic", this
            // gives "Wall Walls <1234 Generic>".
            return string.Format("{0} {1}{2}{3}<{4} {5}>", type, cat, fam, sym, e.Id.IntegerValue, e.Name);
        }
    }
}
