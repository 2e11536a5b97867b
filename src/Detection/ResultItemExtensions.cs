/*
 * Helpers on a detection result item that resolve its document and views, then drive the Revit UI
 * to select, zoom to, isolate or section the item's elements. Most lookups take the document or UI
 * document by ref: a value passed in is reused, otherwise it is resolved from the item's record
 * result and written back for the caller. Each action method takes a fromRecord flag that chooses
 * between all elements of the item's record and the item's own element alone. Selection and view
 * refresh go through Workspace.UiDoc rather than the item's document.
 */
namespace Detection
{
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Common;
    using RevitCommon;

    public static class ResultItemExtensions
    {
        public static Document GetDoc(this IResultItem resultItem)
        {
            // A null item or a null Result yields null rather than throwing.
            return resultItem?.Record.Result?.GetDocument();
        }

        public static UIDocument GetUiDoc(this IResultItem resultItem, ref Document doc)
        {
            resultItem.AssertNotNull(nameof(resultItem));
            // The document is resolved only if the caller passed none, and it is handed back
            // through the ref.
            doc = doc ?? GetDoc(resultItem);
            return doc?.GetUiDocument();
        }

        public static View GetView(this IResultItem resultItem, ref Document doc)
        {
            resultItem.AssertNotNull(nameof(resultItem));
            doc = doc ?? GetDoc(resultItem);
            // The returned view comes from the result's detect info; the document lookup above
            // only fills the ref.
            return resultItem.Record.Result?.DetectInfo.GetView();
        }

        public static View GetActiveGraphicalView(this IResultItem resultItem, ref UIDocument uiDoc)
        {
            resultItem.AssertNotNull(nameof(resultItem));

            Document doc = null;
            // The local document is a by-product and is discarded; the caller gets the UI document
            // back through the ref.
            uiDoc = uiDoc ?? GetUiDoc(resultItem, ref doc);
            var view = uiDoc?.ActiveGraphicalView;
            return view;
        }

        public static View GetActiveView(this IResultItem resultItem, ref Document doc)
        {
            resultItem.AssertNotNull(nameof(resultItem));

            doc = doc ?? GetDoc(resultItem);
            var ptHostView = doc?.ActiveView;
            return ptHostView;
        }

        public static View3D GetActiveView3d(this IResultItem resultItem, ref UIDocument uiDoc)
        {
            resultItem.AssertNotNull(nameof(resultItem));

            Document doc = null;
            uiDoc = uiDoc ?? GetUiDoc(resultItem, ref doc);
            // Null when the active view is not a 3D view.
            var ptView3d = uiDoc?.ActiveView as View3D;
            return ptView3d;
        }

        public static View GetVisibleView(this IResultItem resultItem, ref UIDocument uiDoc, bool allowCancelIsolating)
        {
            resultItem.AssertNotNull(nameof(resultItem));

            var view = ResultRecordUtils.GetVisibleView(resultItem.Record, allowCancelIsolating);
            return view;
        }

        public static View3D GetVisibleView3d(this IResultItem resultItem, ref UIDocument uiDoc,
            bool allowCancelIsolating, bool allowCancelSectioning, View3D detectingView3d = null)
        {
            resultItem.AssertNotNull(nameof(resultItem));

            var view = ResultRecordUtils.GetVisibleView3d(
                resultItem.Record, allowCancelIsolating, allowCancelSectioning, detectingView3d);
            return view;
        }

        public static bool IsVisibleView(this IResultItem resultItem, View view, bool fromRecord)
        {
            resultItem.AssertNotNull(nameof(resultItem));
            view.AssertNotNullAndValid(nameof(view));

            var elems = GetElems(resultItem, fromRecord);
            // True only if every chosen element, from the record or the item alone, is visible in
            // the view.
            return view.IsAllVisible(elems.ToArray());
        }

        public static IList<ElementId> GetElemIds(this IResultItem resultItem, bool fromRecord)
        {
            resultItem.AssertNotNull(nameof(resultItem));
            // With fromRecord, the IDs of every element in the record; otherwise a one-element
            // list holding the item's own ID.
            return fromRecord ? resultItem.Record.GetElemWraps().Select(a => a.Id).ToList() : new List<ElementId> { resultItem.ElemWrap.Id };
        }

        public static IList<Element> GetElems(this IResultItem resultItem, bool fromRecord)
        {
            resultItem.AssertNotNull(nameof(resultItem));
            return fromRecord ? resultItem.Record.GetElemWraps().Select(a => a.Elem).ToList() : new List<Element> { resultItem.ElemWrap.Elem };
        }

        public static BoundingBoxXYZ GetBoundingBox(this IResultItem resultItem, bool fromRecord = true, View view = null)
        {
            resultItem.AssertNotNull(nameof(resultItem));
            // Either the union box of the record's elements or the item's own box, taken relative
            // to the view when one is passed.
            return fromRecord
                ? resultItem.Record.GetUnionBoundingBox(view)
                : resultItem.ElemWrap.GetBoundingBox(false, view);
        }

        public static void ShowSelecting(this IResultItem resultItem, View view, bool fromRecord)
        {
            resultItem.AssertNotNull(nameof(resultItem));
            view.AssertNotNull(nameof(view));

            // Selection changes only after the view has been made active; if activation fails,
            // nothing happens.
            if (!view.SetActive())
            {
                return;
            }

            var elemIds = GetElemIds(resultItem, fromRecord);
            Workspace.UiDoc.Selection.SetElementIds(elemIds);
            Workspace.UiDoc.UpdateAllOpenViews();
        }

        public static void ShowPositioning(this IResultItem resultItem, View view, bool fromRecord, bool isExporting)
        {
            resultItem.AssertNotNull(nameof(resultItem));
            view.AssertNotNull(nameof(view));

            var box = GetBoundingBox(resultItem, fromRecord, view);
            if (box == null)
            {
                return;
            }

            var uiView = view.GetUiView(true, true);
            if (uiView == null)
            {
                return;
            }

            // The box is scaled before zooming, by 3 in 3D views and 4 in other views normally,
            // and by the smaller factors 0.9 and 1.2 when exporting.
            if (view is View3D)
            {
                box.Scale(isExporting ? 0.9 : 3);
            }
            else
            {
                box.Scale(isExporting ? 1.2 : 4);
            }

            uiView.ZoomAndCenterRectangle(box.Min, box.Max);

            Workspace.UiDoc.UpdateAllOpenViews();
        }

        public static void ShowIsolating(this IResultItem resultItem, View view, bool fromRecord)
        {
            resultItem.AssertNotNull(nameof(resultItem));
            view.AssertNotNull(nameof(view));

            // Isolation is applied only in a view that could be activated.
            if (!view.SetActive())
            {
                return;
            }

            var elemIds = GetElemIds(resultItem, fromRecord);
            LocateUtils.ShowIsolating(elemIds, view);
        }

        public static void ShowSectioning(this IResultItem resultItem, View3D view3d, bool fromRecord)
        {
            resultItem.AssertNotNull(nameof(resultItem));
            view3d.AssertNotNull(nameof(view3d));

            if (!view3d.SetActive())
            {
                return;
            }

            // The section box comes from the record's union box or the item's own box, measured in
            // this 3D view.
            var box = resultItem.GetBoundingBox(fromRecord, view3d);
            LocateUtils.ShowSectioning(box, view3d);
        }
    }
}
