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
            // Unlike the other helpers this one tolerates a null item and returns null instead of
            // throwing.
            return resultItem?.Record.GetDoc();
        }

        public static UIDocument GetUiDoc(this IResultItem resultItem, ref Document doc)
        {
            resultItem.AssertNotNull(nameof(resultItem));
            return resultItem.Record.GetUiDoc(ref doc);
        }

        public static View GetView(this IResultItem resultItem, ref Document doc)
        {
            resultItem.AssertNotNull(nameof(resultItem));
            return resultItem.Record.GetView(ref doc);
        }

        public static View GetActiveGraphicalView(this IResultItem resultItem, ref UIDocument uiDoc)
        {
            resultItem.AssertNotNull(nameof(resultItem));

            var view = resultItem.Record.GetActiveGraphicalView(ref uiDoc);
            return view;
        }

        public static View GetActiveView(this IResultItem resultItem, ref Document doc)
        {
            resultItem.AssertNotNull(nameof(resultItem));

            var ptHostView = resultItem.Record.GetActiveView(ref doc);
            return ptHostView;
        }

        public static View3D GetActiveView3d(this IResultItem resultItem, ref UIDocument uiDoc)
        {
            resultItem.AssertNotNull(nameof(resultItem));

            var ptView3d = resultItem.Record.GetActiveView3d(ref uiDoc);
            return ptView3d;
        }

        public static View GetVisibleView(this IResultItem resultItem, ref UIDocument uiDoc, bool allowCancelIsolating)
        {
            resultItem.AssertNotNull(nameof(resultItem));

            var view = resultItem.Record.GetVisibleView(ref uiDoc, allowCancelIsolating);
            return view;
        }

        public static View3D GetVisibleView3d(this IResultItem resultItem, ref UIDocument uiDoc,
            bool allowCancelIsolating, bool allowCancelSectioning, View3D detectingView3d = null)
        {
            resultItem.AssertNotNull(nameof(resultItem));

            var view = resultItem.Record.GetVisibleView3d(
                ref uiDoc, allowCancelIsolating, allowCancelSectioning, detectingView3d);
            return view;
        }

        public static bool IsVisibleView(this IResultItem resultItem, View view, bool fromRecord)
        {
            resultItem.AssertNotNull(nameof(resultItem));
            view.AssertNotNullAndValid(nameof(view));

            var elems = GetElems(resultItem, fromRecord);
            return view.IsAllVisible(elems.ToArray());
        }

        public static IList<ElementId> GetElemIds(this IResultItem resultItem, bool fromRecord)
        {
            resultItem.AssertNotNull(nameof(resultItem));
            // fromRecord chooses between all elements of the record (e.g. the pipe and the wall it
            // meets) and only this item's own element.
            return fromRecord ? resultItem.Record.GetElemIds() : new List<ElementId> { resultItem.Elem.Id };
        }

        public static IList<Element> GetElems(this IResultItem resultItem, bool fromRecord)
        {
            resultItem.AssertNotNull(nameof(resultItem));
            return fromRecord ? resultItem.Record.GetElems() : new List<Element> { resultItem.Elem.Element };
        }

        public static BoundingBoxXYZ GetBoundingBox(this IResultItem resultItem, bool fromRecord = true, View view = null)
        {
            resultItem.AssertNotNull(nameof(resultItem));
            return fromRecord
                ? resultItem.Record.GetBoundingBox(view)
                : resultItem.Elem.Element.get_BoundingBox(view);
        }

        public static void ShowSelecting(this IResultItem resultItem, View view, bool fromRecord)
        {
            resultItem.AssertNotNull(nameof(resultItem));
            view.AssertNotNull(nameof(view));

            // If the view cannot be made active, nothing is selected, so the selection is never
            // applied to a view the user is not looking at.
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
            // No bounding box in this view means the elements are not shown there, so the zoom is
            // skipped.
            if (box == null)
            {
                return;
            }

            var uiView = view.GetUiView();
            if (uiView == null)
            {
                return;
            }

            // The zoom factors differ for 3D and plan views: tight (0.9 and 1.2) when exporting
            // images, wide (3 and 4) for interactive viewing so the context around the element
            // stays visible.
            if (view is View3D)
            {
                uiView.ZoomToFit(box, isExporting ? 0.9 : 3);
            }
            else
            {
                uiView.ZoomToFit(box, isExporting ? 1.2 : 4);
            }

            Workspace.UiDoc.UpdateAllOpenViews();
        }

        public static void ShowIsolating(this IResultItem resultItem, View view, bool fromRecord)
        {
            resultItem.AssertNotNull(nameof(resultItem));
            view.AssertNotNull(nameof(view));

            if (!view.SetActive())
            {
                return;
            }

            var elemIds = GetElemIds(resultItem, fromRecord);
            ResultRecordExtensions.ShowIsolating(elemIds, view);
        }

        public static void ShowSectioning(this IResultItem resultItem, View3D view3d, bool fromRecord)
        {
            resultItem.AssertNotNull(nameof(resultItem));
            view3d.AssertNotNull(nameof(view3d));

            if (!view3d.SetActive())
            {
                return;
            }

            // The box is taken in the 3D view itself, so the section box matches what that view
            // shows.
            var box = resultItem.GetBoundingBox(fromRecord, view3d);
            ResultRecordExtensions.ShowSectioning(box, view3d);
        }
    }
}
