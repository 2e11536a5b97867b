/*
 * Finds a view in which every valid element of a detection result record can be seen, and supplies
 * geometry and image paths for such a record. The three view searches climb the same ladder and
 * return the first view that passes the visibility check for the record's valid element wraps. The
 * ladder is: the active view, the result's detect view while it is open, the other open views, the
 * detect view again, and finally unopened non-template views. GetVisibleDefaultView3d accepts only
 * views that IsSuitableToCapture approves, and instead of null it falls back to a view got or
 * created under the capture view name. The geometry helpers read the record's two element wraps,
 * and GetIntersectionSolid can also fill in a missing Position on collision records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using Common.Collections;
using RevitCommon;

namespace Detection
{
    public static class ResultRecordUtils
    {
        /// <summary>
        /// The order is the active view, the opened detect view, other opened 3D views by ascending
        /// name, the detect view again, then unopened non-template 3D views by ascending name; null
        /// means none passed. Any view whose UniqueId matches detectingView3d is skipped at every
        /// step. The two flags are forwarded to LocateUtils.IsAllVisible at every step except the
        /// second detect-view check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static View3D GetVisibleView3d(IResultRecord resultRecord,
            bool allowCancelIsolating, bool allowCancelSectioning, View3D detectingView3d = null)
        {
            resultRecord.AssertNotNull(nameof(resultRecord));

            Document document = resultRecord.Result?.GetDocument();
            UIDocument uidocument = document.GetUiDocument();
            // Without a UIDocument there is no list of open views to walk, so the search stops at
            // once.
            if (uidocument == null)
            {
                return null;
            }

            View activeView = document.ActiveView;
            // 判断当前视图
            var curView3d = activeView as View3D;
            // Invalid wraps are dropped before any check, and this one array is reused for every
            // candidate view.
            ElemWrap[] elemWraps = resultRecord.GetElemWraps().Where(e => e.IsValid).ToArray();

            // 判断当前视图
            if (curView3d != null)
            {
                if (!(curView3d.UniqueId.OrdinalEquals(detectingView3d?.UniqueId))
                    && LocateUtils.IsAllVisible(curView3d, allowCancelIsolating, allowCancelSectioning, elemWraps))
                {
                    return curView3d;
                }
            }

            // 判断检测视图
            View resultView = resultRecord.Result?.DetectInfo.GetDetectView();
            var resultView3d = resultView as View3D;
            if (resultView3d != null)
            {
                // The activeView.Id test stops the detect view from being tested a second time
                // when it is the active view that already failed above; IsOpened limits this step
                // to the open case.
                if (!(resultView3d.UniqueId.OrdinalEquals(detectingView3d?.UniqueId)) &&
                    activeView.Id != resultView3d.Id &&
                    resultView3d.IsOpened() &&
                    LocateUtils.IsAllVisible(resultView3d, allowCancelIsolating, allowCancelSectioning, elemWraps))
                {
                    return resultView3d;
                }
            }

            // 判断其他打开视图
            IList<UIView> openUiViews = uidocument.GetOpenUIViews();
            // Open views other than the active one, kept only if they are 3D and sorted by name so
            // that the pick among several qualifying views is repeatable.
            IEnumerable<View3D> beVisibleOpenedView3Ds =
                openUiViews.Select(t => new {uiView = t, view = document.GetElement(t.ViewId) as View})
                    .Where(t => t.view.Id != activeView.Id)
                    .Select(t => new {uiView = t.uiView, view = t.view, view3d = t.view as View3D})
                    .Where(t => t.view3d != null)
                    .OrderBy(t => t.view3d.Name)
                    .Select(t => t.view3d);
            foreach (View3D view3d in beVisibleOpenedView3Ds)
            {
                if (!view3d.UniqueId.OrdinalEquals(detectingView3d?.UniqueId) &&
                    LocateUtils.IsAllVisible(view3d, allowCancelIsolating, allowCancelSectioning, elemWraps))
                {
                    return view3d;
                }
            }

            // 判断关闭的检测视图
            if (resultView3d != null)
            {
                // The detect view is tried again here, after the other open views, through the
                // IsAllVisible extension, which does not receive the two flags.
                if (!resultView3d.UniqueId.OrdinalEquals((detectingView3d?.UniqueId)) &&
                    resultView3d.IsAllVisible(elemWraps))
                {
                    return resultView3d;
                }
            }

            // 未打开的 3D 视图
            FilteredElementCollector collector = new FilteredElementCollector(document);
            // Open views were all tried above, so only 3D views that are neither templates nor
            // open are listed here, in ascending name order.
            IEnumerable<View3D> beVisibleUnopenedView3Ds
                = collector
                    .OfClass(typeof(View3D))
                    .Select(t => new { element = t, view3d = t as View3D })
                    .Where(t => t.view3d != null && !t.view3d.IsTemplate && !t.view3d.IsOpened())
                    .OrderBy(t => t.view3d.Name)
                    .Select(t => t.view3d);
            foreach (View3D view3d in beVisibleUnopenedView3Ds)
            {
                if (!view3d.UniqueId.OrdinalEquals(detectingView3d?.UniqueId) &&
                    LocateUtils.IsAllVisible(view3d, allowCancelIsolating, allowCancelSectioning, elemWraps))
                {
                    return view3d;
                }
            }

            // No 3D view in the document shows every valid element.
            return null;
        }

        /// <summary>
        /// Same ladder as GetVisibleView3d but over views of any kind, with one flag forwarded to
        /// LocateUtils.IsAllVisible and no view excluded as a detecting view; the active view is
        /// tested without any type filter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static View GetVisibleView(IResultRecord resultRecord, bool allowCancelIsolating)
        {
            resultRecord.AssertNotNull(nameof(resultRecord));

            Document document = resultRecord.Result?.GetDocument();
            UIDocument uidocument = document.GetUiDocument();
            if (uidocument == null)
            {
                return null;
            }

            View curView = document.ActiveView;
            ElemWrap[] elemWraps = resultRecord.GetElemWraps().Where(e => e.IsValid).ToArray();

            // 判断当前视图
            if (LocateUtils.IsAllVisible(curView, allowCancelIsolating, elemWraps))
            {
                return curView;
            }

            // 判断检测视图
            View resultView = resultRecord.Result?.DetectInfo.GetDetectView();
            // Example: if the active view is the detect view and it failed the check above, the Id
            // comparison keeps it from being tested again.
            if (resultView != null &&
                curView.Id != resultView.Id &&
                resultView.IsOpened() &&
                LocateUtils.IsAllVisible(resultView, allowCancelIsolating, elemWraps))
            {
                return resultView;
            }

            // 判断其他打开视图
            IList<UIView> openUiViews = uidocument.GetOpenUIViews();
            // Every open view other than the active one, in ascending name order.
            IEnumerable<View> beVisibleOpenedViews
                = openUiViews.Select(t => new { uiView = t, view = document.GetElement(t.ViewId) as View })
                    .Where(t => t.view.Id != curView.Id)
                    .OrderBy(t => t.view.Name)
                    .Select(t => t.view);
            foreach (View view in beVisibleOpenedViews)
            {
                if (LocateUtils.IsAllVisible(view, allowCancelIsolating, elemWraps))
                {
                    return view;
                }
            }

            // 判断关闭的检测视图
            if (resultView != null && LocateUtils.IsAllVisible(resultView, allowCancelIsolating, elemWraps))
            {
                return resultView;
            }

            // 未打开的视图
            FilteredElementCollector collector = new FilteredElementCollector(document);
            // Every non-template view that is not open, including non-3D ones, in ascending name
            // order.
            IEnumerable<View> beVisibleUnopenedViews
                = collector
                    .OfClass(typeof(View))
                    .Select(t => new { element = t, view = t as View })
                    .Where(t => !t.view.IsOpened() && !t.view.IsTemplate)
                    .OrderBy(t => t.view.Name)
                    .Select(t => t.view);
            foreach (View view in beVisibleUnopenedViews)
            {
                if (LocateUtils.IsAllVisible(view, allowCancelIsolating, elemWraps))
                {
                    return view;
                }
            }

            return null;
        }

        /// <summary>
        /// A 3D view qualifies for capture when it is the default 3D view or its Name matches
        /// AppContext.Global.ExportCaptureViewName through OrdinalEquals.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsSuitableToCapture(View3D view3d)
        {
            view3d.AssertNotNull(nameof(view3d));

            if (view3d.IsDefaultView3d())
            {
                return true;
            }

            // 是否捕获图片专用视图
            if (view3d.Name.OrdinalEquals(AppContext.Global.ExportCaptureViewName))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Mirrors GetVisibleView3d with three differences: each candidate must pass
        /// IsSuitableToCapture, both flags are fixed to true, and the opened and unopened views are
        /// sorted by name in descending order. When no candidate passes, it returns whatever
        /// ViewUtils.GetOrCreateAllVisibleView3d gives for the capture view name instead of null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static View3D GetVisibleDefaultView3d(IResultRecord resultRecord, View3D detectingView3d = null)
        {
            resultRecord.AssertNotNull(nameof(resultRecord));

            Document document = resultRecord.Result?.GetDocument();
            // A record without a Result yields a null document, which the null-conditional turns
            // into a null UIDocument and an early null return.
            UIDocument uidocument = document?.GetUiDocument();
            if (uidocument == null)
            {
                return null;
            }

            View activeView = document.ActiveView;
            // 判断当前视图
            var curView3d = activeView as View3D;
            ElemWrap[] elemWraps = resultRecord.GetElemWraps().Where(e => e.IsValid).ToArray();

            // 判断当前视图
            if (curView3d != null && IsSuitableToCapture(curView3d))
            {
                if (!(curView3d.UniqueId.OrdinalEquals(detectingView3d?.UniqueId))
                    && LocateUtils.IsAllVisible(curView3d, true, true, elemWraps))
                {
                    return curView3d;
                }
            }

            // 判断检测视图
            View resultView = resultRecord.Result?.DetectInfo.GetDetectView();
            var resultView3d = resultView as View3D;
            if (resultView3d != null && IsSuitableToCapture(resultView3d))
            {
                if (!(resultView3d.UniqueId.OrdinalEquals(detectingView3d?.UniqueId)) &&
                    activeView.Id != resultView3d.Id &&
                    resultView3d.IsOpened() &&
                    LocateUtils.IsAllVisible(resultView3d, true, true, elemWraps))
                {
                    return resultView3d;
                }
            }

            // 判断其他打开视图
            IList<UIView> openUiViews = uidocument.GetOpenUIViews();
            IEnumerable<View3D> beVisibleOpenedView3Ds =
                openUiViews.Select(t => new {uiView = t, view = document.GetElement(t.ViewId) as View})
                    .Where(t => t.view.Id != activeView.Id)
                    .Select(t => new {uiView = t.uiView, view = t.view, view3d = t.view as View3D})
                    .Where(t => t.view3d != null && IsSuitableToCapture(t.view3d))
                    .OrderByDescending(t => t.view3d.Name)
                    .Select(t => t.view3d);
            foreach (View3D view3d in beVisibleOpenedView3Ds)
            {
                if (!view3d.UniqueId.OrdinalEquals(detectingView3d?.UniqueId) &&
                    LocateUtils.IsAllVisible(view3d, true, true, elemWraps))
                {
                    return view3d;
                }
            }

            // 判断关闭的检测视图
            if (resultView3d != null && IsSuitableToCapture(resultView3d))
            {
                if (!resultView3d.UniqueId.OrdinalEquals((detectingView3d?.UniqueId)) &&
                    resultView3d.IsAllVisible(elemWraps))
                {
                    return resultView3d;
                }
            }

            // 未打开的 3D 视图
            FilteredElementCollector collector = new FilteredElementCollector(document);
            IEnumerable<View3D> beVisibleUnopenedView3Ds
                = collector
                    .OfClass(typeof(View3D))
                    .Select(t => new { element = t, view3d = t as View3D })
                    .Where(t => t.view3d != null && !t.view3d.IsTemplate && !t.view3d.IsOpened() && IsSuitableToCapture(t.view3d))
                    .OrderByDescending(t => t.view3d.Name)
                    .Select(t => t.view3d);
            foreach (View3D view3d in beVisibleUnopenedView3Ds)
            {
                if (!view3d.UniqueId.OrdinalEquals(detectingView3d?.UniqueId) &&
                    LocateUtils.IsAllVisible(view3d, true, true, elemWraps))
                {
                    return view3d;
                }
            }

            // Reached only when no existing suitable 3D view shows every valid element.
            return ViewUtils.GetOrCreateAllVisibleView3d(document, AppContext.Global.ExportCaptureViewName);
        }

        /// <summary>
        /// Returns false when the record has no valid element wraps, so an empty record is never
        /// reported as visible; otherwise it defers to the view's IsAllVisible extension, which
        /// takes no isolation or section flags.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsVisibleInView(IResultRecord resultRecord, View view)
        {
            resultRecord.AssertNotNull(nameof(resultRecord));
            view.AssertNotNullAndValid(nameof(view));

            List<ElemWrap> elemWraps = resultRecord.GetElemWraps().Where(e => e.IsValid).ToList();
            if (elemWraps.IsEmpty())
            {
                return false;
            }

            return view.IsAllVisible(elemWraps);
        }

        /// <summary>
        /// A two-item list holding ElemWrap1 then ElemWrap2, added as they are without the validity
        /// filter that the view searches apply.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<ElemWrap> GetElemWraps(IResultRecord resultRecord)
        {
            resultRecord.AssertNotNull(nameof(resultRecord));

            var list = new List<ElemWrap>
            {
                resultRecord.ElemWrap1,
                resultRecord.ElemWrap2
            };

            return list;
        }

        /// <summary>
        /// Intersects the union solids of the two element wraps, returning null straight away when
        /// both are null. When an intersection exists and the record is a CollisionResultRecord
        /// without a Position, the intersection's centroid is stored there. This call can therefore
        /// change the record, but an existing Position is never overwritten.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Solid GetIntersectionSolid(IResultRecord record)
        {
            record.AssertNotNull(nameof(record));

            var solid1 = record.ElemWrap1.GetUnionSolid(true);
            var solid2 = record.ElemWrap2.GetUnionSolid(true);

            if (solid1 == null && solid2 == null)
                return null;

            Solid solid = solid1.Intersect(solid2);
            if (solid != null &&
                record is CollisionResultRecord collisionResultRecord &&
                collisionResultRecord.Position == null)
            {
                collisionResultRecord.Position = solid.ComputeCentroid();
            }

            return solid;
        }

        /// <summary>
        /// The first wrap's box is cloned and then grown with ExpandToContain to cover the second,
        /// and that clone is returned; the optional view is passed to both GetBoundingBox calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BoundingBoxXYZ GetUnionBoundingBox(IResultRecord resultRecord, View view = null)
        {
            resultRecord.AssertNotNull(nameof(resultRecord));

            var bouBox1 = resultRecord.ElemWrap1.GetBoundingBox(false, view).Clone();
            var bouBox2 = resultRecord.ElemWrap2.GetBoundingBox(false, view);
            bouBox1.ExpandToContain(bouBox2);

            return bouBox1;
        }

        /// <summary>
        /// Null when GetIntersectionSolid gives null; because it goes through that method, it may
        /// also set a collision record's Position.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BoundingBoxXYZ GetIntersectionBoundingBox(IResultRecord resultRecord)
        {
            resultRecord.AssertNotNull(nameof(resultRecord));

            var solid = GetIntersectionSolid(resultRecord);
            return solid?.GetBoundingBox();
        }

        /// <summary>
        /// Each stored image name is joined to the result's images directory, keeping the original
        /// order; for example, name "a.png" with directory D gives Path.Combine(D, "a.png"), while
        /// a rooted name is returned unchanged by Path.Combine.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<string> GetImages(IResultRecord resultRecord)
        {
            resultRecord.AssertNotNull(nameof(resultRecord));

            string imagesDir = resultRecord.Result.GetImagesDir();
            return resultRecord.Images.Select(s => Path.Combine(imagesDir, s)).ToList();
        }

        /// <summary>
        /// Null when the record has no CapturedImage; otherwise the captured image's FileName is
        /// resolved against the result's captured-images directory.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCapturedImage(IResultRecord resultRecord)
        {
            resultRecord.AssertNotNull(nameof(resultRecord));

            if (resultRecord.CapturedImage == null)
                return null;

            string capturedImagesDir = resultRecord.Result.GetCapturedImagesDir();
            return Path.Combine(capturedImagesDir, resultRecord.CapturedImage.FileName);
        }
    }
}
