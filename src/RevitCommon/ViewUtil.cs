/*
 * Static helpers for Revit views: labelling view types, zooming view windows, finding the UIView
 * that shows a view, testing whether elements appear in a view, gathering a view's elements and
 * their mean location, and reading the vertical extent of plan views. Most UIView lookups work the
 * same way: they ask a UIDocument for its open UIViews and match each ViewId against the view's
 * Id. Several methods read the active context from Workspace (UiDoc, Doc, UiApp), so their results
 * depend on which document is active when they run. CancelIsolate and CancelSection open their own
 * transactions. SetActive and the GetUiView overloads can change the active view or document. The
 * clash highlight settings are built once in the static constructor and shared by all callers.
 */
#region Namespaces

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common;
using Wintellect.PowerCollections;
using Common.Collections;

#endregion // Namespaces

namespace RevitCommon
{
    public static class ViewUtil
    {
        #region 字符串常量
        /// <summary>
        /// Each of the eight labels pairs a Chinese and an English name. ToString returns these
        /// constants, so editing one changes the text that callers display or compare.
        /// </summary>
        public const string STRUCTUAL_PLAN = "结构平面 (Structual Plan)";
        public const string FLOOR_PLAN = "楼层平面 (Floor Plan)";
        public const string CEILING_PLAN = "天花板平面 (Ceiling Plan)";
        public const string VIEW_3D = "三维视图 (3D View)";
        public const string BUILDING_ELEVATION = "立面 (Building Elevation)";
        public const string BUILDING_SECTION = "剖面 (Building Section)";
        public const string DETAIL = "绘图视图 (Detail)";
        public const string RENTABLE = "面积平面 (Rentable)";
        #endregion // 字符串常量

        #region string ToString(ViewType vt)
        /// <summary>
        /// Maps a ViewType to one of the label constants. Undefined gets its own Chinese text for
        /// "undefined", and any type not listed falls to the default Chinese text for "none", so
        /// the result is never empty.
        /// </summary>
        public static string ToString(ViewType vt)
        {
            string sTmp = string.Empty;

            switch (vt)
            {
                case ViewType.Undefined:
                    sTmp = "未定义";
                    break;
                case ViewType.FloorPlan:
                    sTmp = FLOOR_PLAN;
                    break;
                case ViewType.EngineeringPlan:
                    sTmp = STRUCTUAL_PLAN;
                    break;
                case ViewType.AreaPlan:
                    // AreaPlan is labelled with the RENTABLE constant, not a generic area-plan
                    // name.
                    sTmp = RENTABLE;
                    break;
                case ViewType.CeilingPlan:
                    sTmp = CEILING_PLAN;
                    break;
                case ViewType.Elevation:
                    sTmp = BUILDING_ELEVATION;
                    break;
                case ViewType.Section:
                    sTmp = BUILDING_SECTION;
                    break;
                case ViewType.Detail:
                    sTmp = DETAIL;
                    break;
                case ViewType.ThreeD:
                    sTmp = VIEW_3D;
                    break;
                default:
                    sTmp = "无";
                    break;
            }
            return sTmp;
        }
        #endregion // string ToString(ViewType vt)

        #region bool IsRegularView(Element e)
        /// <summary>
        /// Null input is handed to AssertNotNull before anything else. A deleted element
        /// (IsValidObject false) and any element that is not a View return false. A View returns
        /// true for exactly the eight types that ToString also labels.
        /// </summary>
        public static bool IsRegularView(Element e)
        {
            e.AssertNotNull("e");

            // Validity is checked before the cast, so a deleted element's ViewType is never read.
            if (e.IsValidObject)
            {
                if (e is View)
                {
                    ViewType vt = (e as View).ViewType;
                    return vt == ViewType.EngineeringPlan ||    // 结构平面
                        vt == ViewType.FloorPlan ||             // 楼层平面
                        vt == ViewType.CeilingPlan ||           // 天花板平面
                        vt == ViewType.ThreeD ||                // 三维
                        vt == ViewType.Elevation ||             // 立面
                        vt == ViewType.Section ||               // 剖面
                        vt == ViewType.Detail ||                // 详图
                        vt == ViewType.AreaPlan;                // 面积
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        #endregion // bool IsRegularView(Element e)

        #region OverrideGraphicSettings HightlightClash
        /// <summary>
        /// Built once and shared: HightlightClash hands out this same instance on every call, so a
        /// caller that changes it changes the highlight for every later caller.
        /// </summary>
        private static readonly OverrideGraphicSettings hightlightClashSettings;

        /// <summary>
        /// Runs once, before ViewUtil is first used. It sets green projection lines and a surface
        /// transparency of 60 on the 0 to 100 scale.
        /// </summary>
        static ViewUtil()
        {
            hightlightClashSettings = new OverrideGraphicSettings();
            hightlightClashSettings.SetProjectionLineColor(new Color(0, 255, 0));
            hightlightClashSettings.SetSurfaceTransparency(60);
        }

        public static OverrideGraphicSettings HightlightClash
        {
            get
            {
                return hightlightClashSettings;
            }
        }
        #endregion // OverrideGraphicSettings HightlightClash

        #region 缩放至中心点和半长宽
        /// <summary>
        /// 布局视图的缩放至中心点和视图半长宽
        /// </summary>
        /// <param name="uiView">布局视图</param>
        /// <param name="center">视图中心</param>
        /// <param name="halfRange">视图半长宽</param>
        /// <returns>无</returns>
        public static void ZoomTo(UIView uiView, XYZ center, double halfRange)
        {
            // Builds a square window of side 2 × halfRange around center and drops center.Z to 0.
            // For example, center (10, 20, 7) with halfRange 5 gives corners (5, 15, 0) and (15,
            // 25, 0). A negative halfRange swaps which corner is min and which is max.
            XYZ MinCorner = new XYZ(center.X - halfRange, center.Y - halfRange, 0.0);
            XYZ MaxCorner = new XYZ(center.X + halfRange, center.Y + halfRange, 0.0);

            // 设置视图缩放
            uiView.ZoomAndCenterRectangle(MinCorner, MaxCorner);
        }
        #endregion // 缩放至中心点和半长宽

        #region 缩放适合视图
        /// <summary>
        /// 缩放视图以适合给定的XYZ包围盒
        /// </summary>
        /// <param name="uiView">视图</param>
        /// <param name="box">XYZ包围盒</param>
        /// <param name="zoomFactor">缩放系数</param>
        public static void ZoomToFit(
            UIView uiView, BoundingBoxXYZ box, double zoomFactor = 1.0)
        {
            uiView.AssertNotNullAndValid("uiView");
            box.AssertNotNull("box");

            // Expansion is skipped when zoomFactor is within Constants.Epsilon of 1, so the
            // default call fits the box exactly. Any other factor goes through
            // BoundingBoxXyzExt.Expand with this box before zooming.
            if (!zoomFactor.AlmostEquals(1.0, Constants.Epsilon))
            {
                BoundingBoxXyzExt.Expand(box, zoomFactor);
            }

            // Only Min and Max are read; the box's Transform is not applied, so the corners are
            // used as given.
            uiView.ZoomAndCenterRectangle(box.Min, box.Max);
        }

        /// <summary>
        /// 缩放视图以适合给定的图元
        /// </summary>
        /// <param name="uiView">视图</param>
        /// <param name="zoomFactor">缩放系数</param>
        /// <param name="elems">图元</param>
        public static void ZoomToFit(UIView uiView, double zoomFactor,
            IEnumerable<Element> elems)
        {
            // Every element must come from one document. The first element fixes the reference
            // document and its GUID, and any later element whose document GUID differs throws
            // ArgumentException partway through the loop.
            uiView.AssertNotNullAndValid("uiView");

            // 确认所有元素属于一个文档
            BoundingBoxXYZ box = null;
            Document doc = null;
            View view = null;
            Guid docGuid = Guid.Empty;

            foreach (Element e in elems)
            {
                if (doc == null)
                {
                    doc = e.Document;
                    docGuid = doc.GetGuid();
                }
                else
                {
                    if (e.Document.GetGuid() != docGuid)
                        throw new ArgumentException("元素不属于同一个文档。");
                }

                // The view is looked up in the reference document by uiView.ViewId, so each
                // bounding box is taken as seen in that view. While the lookup gives no View, view
                // stays null and the lookup is repeated for the next element.
                if (view == null)
                    view = doc.GetElement(uiView.ViewId) as View;

                BoundingBoxXYZ e_box = e.get_BoundingBox(view);

                if (box == null)
                {
                    // The first element's box object itself becomes the accumulator, and later
                    // boxes are merged into it through ExpandToContain.
                    box = e_box;
                }
                else
                {
                    box.ExpandToContain(e_box);
                }
            }

            // An empty elems leaves box null. In that case the whole view is fitted first and then
            // zoomed by zoomFactor.
            if (box == null)
            {
                uiView.ZoomToFit();
                uiView.Zoom(zoomFactor);
            }
            else
            {
                // For a non-empty set, the merged box goes to the box overload, which applies
                // zoomFactor by expanding the box rather than zooming afterwards.
                ZoomToFit(uiView, box, zoomFactor);
            }
        }
        #endregion // 缩放适合视图

        #region 获取视图的布局视图
        /// <summary>
        /// 查找给定视图的布局视图
        /// </summary>
        /// <param name="view">目标视图</param>
        /// <param name="allowActiveView">允许激活视图</param>
        /// <param name="allowActiveDoc">允许激活视图的文档</param>
        /// <returns></returns>
        public static UIView GetUiView(
            View view, bool allowActiveView, bool allowActiveDoc)
        {
            // Picks one of three paths by document: the active document (compared by GUID with
            // Workspace.Doc), another document when allowActiveDoc is set, or another document
            // without switching. Returns null when no open UIView shows the view and activation is
            // not allowed or produces none.
            view.AssertNotNullAndValid("view");
            UIDocument uiDoc = Workspace.UiDoc;

            if (view.Document.GetGuid() == Workspace.Doc.GetGuid())
            {
                IList<UIView> openUiViews = uiDoc.GetOpenUIViews();

                UIView uiView = openUiViews
                    .FirstOrDefault(a => a.ViewId == view.Id);

                // Setting ActiveView opens the view in a window. The open UIView list is then
                // fetched again, because the first list was taken before the window existed.
                if (uiView == null && allowActiveView)
                {
                    uiDoc.ActiveView = view;
                    openUiViews = uiDoc.GetOpenUIViews();
                    uiView = openUiViews.FirstOrDefault(a => a.ViewId == view.Id);
                }

                return uiView;
            }
            else
            {
                if (allowActiveDoc)
                {
                    // Opens the other document by its PathName and makes it the active document.
                    // This changes the application's active document for everything that runs
                    // afterwards.
                    string sFileName = view.Document.PathName;
                    UIDocument uiDoc1 =
                        Workspace.UiApp.OpenAndActivateDocument(sFileName);

                    IList<UIView> openUiViews = uiDoc1.GetOpenUIViews();
                    UIView uiView = openUiViews.FirstOrDefault(a
                        => a.ViewId == view.Id);

                    if (uiView == null && allowActiveView)
                    {
                        uiDoc1.ActiveView = view;
                        openUiViews = uiDoc1.GetOpenUIViews();
                        uiView = openUiViews.FirstOrDefault(a
                            => a.ViewId == view.Id);
                    }

                    return uiView;
                }
                else
                {
                    // Without permission to switch, a UIDocument is wrapped around the view's
                    // document only to list windows already open. Nothing is activated, so a view
                    // that is not open yields null.
                    UIDocument uiDocTmp = new UIDocument(view.Document);

                    IList<UIView> uiViews = uiDocTmp.GetOpenUIViews();
                    UIView uiView = uiViews.FirstOrDefault(a
                        => a.ViewId == view.Id);
                    return uiView;
                }
            }
        }

        /// <summary>
        /// 获取给定视图的布局视图
        /// </summary>
        /// <param name="uiDoc">视图所属的文档</param>
        /// <param name="v">视图</param>
        /// <returns>布局视图</returns>
        public static UIView GetUiView(UIDocument uiDoc, View v)
        {
            uiDoc.AssertValidUiDocument();
            v.AssertValidElement("v");

            Document doc = uiDoc.Document;

            // Documents are matched here by PathName, not by GUID as elsewhere in this class. A
            // mismatch throws before any UIView is fetched.
            if (!doc.PathName.Equals(v.Document.PathName))
                throw new Exception("传入的UiDocument与视图图元不属于同一个文档。");

            UIView target = null;
            IList<UIView> views = null;

            try
            {
                views = uiDoc.GetOpenUIViews();

                // The loop keeps scanning after a match, so if several UIViews shared the ViewId,
                // the last one would be returned.
                foreach (UIView uiv in views)
                {
                    if (uiv.ViewId == v.Id)
                        target = uiv;
                }

                // A missing window throws CannotGetUiViewException carrying the view's name. The
                // finally block still runs, so disposal happens before the caller sees either the
                // result or the exception.
                if (target == null)
                    throw new CannotGetUiViewException(v.Name);
                else
                    return target;
            }
            finally
            {
                // 如果没有找到目标，销毁全部视图资源
                if (target == null)
                {
                    views.BatchDispose();
                }
                else
                {
                    // 如果找到了，销毁非目标视图，保留目标视图
                    foreach (UIView uiv in views)
                    {
                        // The comparison is by ViewId, so only the returned instance survives.
                        // Every other UIView fetched here is disposed and must not be used by the
                        // caller.
                        if (uiv.ViewId != target.ViewId)
                        {
                            uiv.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 尝试获取给定视图的布局视图
        /// </summary>
        /// <param name="uiDoc">视图所属的文档</param>
        /// <param name="v">视图</param>
        /// <returns>布局视图</returns>
        public static UIView TryGetUiView(UIDocument uiDoc, View v)
        {
            // Unlike GetUiView(uiDoc, v), this checks no document match, throws nothing when the
            // view is missing and disposes nothing. It returns the first matching UIView, or null
            // when v is not open.
            uiDoc.AssertValidUiDocument();
            v.AssertValidElement("v");

            IList<UIView> views = uiDoc.GetOpenUIViews();

            foreach (UIView uiv in views)
            {
                if (uiv.ViewId == v.Id)
                    return uiv;
            }

            return null;
        }

        /// <summary>
        /// 获取给定视图集合的布局视图
        /// </summary>
        /// <param name="uiDoc">视图所属的文档</param>
        /// <param name="views">视图集合</param>
        /// <returns>布局视图集合</returns>
        public static IEnumerable<UIView> GetUiViews(UIDocument uiDoc,
            IEnumerable<View> views)
        {
            // The result has one entry per input view, in input order, with null for any view that
            // is not open. CannotGetUiViewException is thrown only when every entry is null.
            uiDoc.AssertValidUiDocument();
            Common.ArgumentHelperExtensions.AssertNotNullOrEmpty(views, "views");

            IList<UIView> viewsInDoc = null;
            List<UIView> ret = new List<UIView>();

            try
            {
                viewsInDoc = uiDoc.GetOpenUIViews();

                foreach (View v in views)
                    ret.Add(viewsInDoc.FirstOrDefault(a => a.ViewId == v.Id));

                if (ret.All(a => a == null))
                    throw new CannotGetUiViewException("views");

                return ret;
            }
            finally
            {
                // 销毁非目标视图，保留返回的视图
                foreach (UIView uiv in viewsInDoc)
                {
                    // A UIView survives only if some non-null result entry has its ViewId. The
                    // null check is needed because views that are not open leave null entries in
                    // ret.
                    if (!ret.Any(uivr => uivr != null && uivr.ViewId == uiv.ViewId))
                        uiv.Dispose();
                }
            }
        }
        #endregion // 获取视图的布局视图

        #region XYZ Center(UIView uiv)
        /// <summary>
        /// Determine the view centre point corresponding to the given view.
        /// </summary>
        /// <param name="uiv">目标布局视图</param>
        /// <returns>视图中心</returns>
        public static XYZ Center(UIView uiv)
        {
            // GetZoomCorners gives opposite corners of the window, and the centre is the midpoint
            // of the first and last. For example, (0,0,0) and (10,4,0) give (5,2,0).
            uiv.AssertNotNullAndValid("uiv");

            IList<XYZ> corners = uiv.GetZoomCorners();
            return (corners.First() + corners.Last()) / 2;
        }
        #endregion // XYZ Center(UIView uiv)

        #region void CancelIsolate(View view)
        /// <summary>
        /// 取消视图临时隔离效果
        /// </summary>
        /// <param name="view"></param>
        public static void CancelIsolate(View view)
        {
            // Returns without starting a transaction when no temporary hide/isolate mode is
            // active. Otherwise it commits a transaction of its own, so it must be called where a
            // new transaction can be started.
            view.AssertNotNullAndValid("view");

            // 获取当前隔离状态
            bool isolated = view.IsTemporaryHideIsolateActive();

            if (!isolated)
                return;

            // 退出隔离模式
            using (Transaction trans = new Transaction(view.Document))
            {
                trans.Start("退出隔离模式");
                view.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
                trans.Commit();
            }
        }
        #endregion // void CancelIsolate(View view)

        #region bool IsActive(View view)
        /// <summary>
        /// 判断给定视图是否是激活视图
        /// </summary>
        /// <param name="view">给定视图</param>
        /// <returns>是否为激活视图</returns>
        public static bool IsActive(View view)
        {
            view.AssertNotNullAndValid("view");

            // Compares against the ActiveView of the view's own document, not Workspace's, so a
            // view can count as active in a document that is not the current one.
            return view.Document.ActiveView.Id == view.Id;
        }
        #endregion // bool IsActive(View view)

        #region bool IsOpened(View view)
        /// <summary>
        /// 判断视图是否是开启的。如果视图属于其它文档，默认不切换文档，
        /// 在当前文档中判断。
        /// </summary>
        /// <param name="view">给定视图</param>
        /// <param name="allowSwitchDoc">是否允许修改活动文档属性以达到
        /// 切换的目的</param>
        /// <returns>视图是否开启</returns>
        public static bool IsOpened(View view, bool allowSwitchDoc = false)
        {
            // Uses the view's own UIDocument only when the view belongs to another document and
            // allowSwitchDoc is true. In every other case it searches Workspace.UiDoc's open
            // windows, matching by ElementId alone even when the view comes from another document.
            view.AssertNotNullAndValid("view");

            Guid viewDocGuid = view.Document.GetGuid();
            Guid activeDocGuid = Workspace.UiDoc.Document.GetGuid();
            UIDocument uiDoc = null;

            if (viewDocGuid != activeDocGuid && allowSwitchDoc)
                uiDoc = view.Document.GetUiDocument(allowSwitchDoc);
            else
                uiDoc = Workspace.UiDoc;

            IList<UIView> openUiViews = uiDoc.GetOpenUIViews();
            return openUiViews.Any(a => a.ViewId == view.Id);
        }

        /// <summary>
        /// 判断视图是否开启
        /// </summary>
        /// <param name="uiDoc">目标文档</param>
        /// <param name="v">目标视图</param>
        /// <returns>视图是否开启</returns>
        public static bool IsOpened(UIDocument uiDoc, View v)
        {
            // Performs no argument checks; matching is by ViewId only, in whatever UIDocument is
            // passed.
            return uiDoc.GetOpenUIViews().Any(a => a.ViewId == v.Id);
        }

        /// <summary>
        /// 判断视图是否开启，如果开启，返回视图的UiView
        /// </summary>
        /// <param name="uiDoc">目标视图的文档</param>
        /// <param name="v">目标视图</param>
        /// <param name="uiView">视图所在的位置</param>
        /// <returns>视图是否开启</returns>
        public static bool IsOpened(UIDocument uiDoc, View v, out UIView uiView)
        {
            // Same search as the two-argument overload, but the matching UIView, or null, is also
            // handed back through uiView.
            UIView tmp = uiDoc.GetOpenUIViews().FirstOrDefault(a => a.ViewId == v.Id);

            if (tmp != null)
            {
                uiView = tmp;
                return true;
            }
            else
            {
                uiView = null;
                return false;
            }
        }
        #endregion // bool IsOpened(View view)

        #region void SetActive(View view)
        /// <summary>
        /// 设置给定视图为当前活动视图。如果视图属于其它文档，默认不切换
        /// 文档。
        /// </summary>
        /// <param name="view">目标视图</param>
        /// <param name="allowSwitchDoc">是否允许修改活动文档属性以达到
        /// 切换的目的</param>
        /// <returns>视图是否原本就是活动视图</returns>
        public static bool SetActive(View view, bool allowSwitchDoc = false)
        {
            // Returns true only when the view was already active in its own document. Every other
            // path returns false, including the one that does make it active.
            view.AssertNotNullAndValid("view");

            if (view.Document.ActiveView.Id == view.Id)
                return true;

            Guid viewDocGuid = view.Document.GetGuid();
            Guid activeDocGuid = Workspace.UiDoc.Document.GetGuid();
            UIDocument uiDoc = null;

            // A view of another document is made active only by switching to its document; without
            // that it stays as it is.
            if (viewDocGuid != activeDocGuid && allowSwitchDoc)
                uiDoc = view.Document.GetUiDocument(allowSwitchDoc);
            else if (viewDocGuid != activeDocGuid)
                return false;
            else
                uiDoc = Workspace.UiDoc;

            // Reached only for a view of the active document, or for a view of another document
            // once GetUiDocument has been allowed to switch to it.
            uiDoc.ActiveView = view;
            return false;
        }
        #endregion // void SetActive(View view)

        #region bool IsVisible(View view, ElementId id)
        /// <summary>
        /// 判断给定ID的图元是否在视图中可见。
        /// </summary>
        /// <param name="view">目标视图</param>
        /// <param name="id">给定ID</param>
        /// <returns>当前ID是否可见</returns>
        public static bool IsVisible(View view, ElementId id)
        {
            // An id with no element gives false. A view for which the view-scoped
            // FilteredElementCollector constructor throws also gives false, instead of passing the
            // exception on.
            view.AssertNotNullAndValid("view");
            id.AssertNotNullAndValid("id");

            Element elem = view.Document.GetElement(id);
            if (elem == null)
                return false;

            FilteredElementCollector fec = null;

            try
            {
                fec = new FilteredElementCollector(view.Document, view.Id);
            }
            catch (Exception)
            {
                return false;
            }

            // Narrowing to the element's runtime class keeps the collected id set small before the
            // membership test.
            fec.OfClass(((Object)elem).GetType());
            return fec.ToElementIds().Contains(id);
        }

        /// <summary>
        /// 判断给定的图元是否在视图中可见
        /// </summary>
        /// <param name="view">目标视图</param>
        /// <param name="elem">给定图元</param>
        /// <returns>当前ID是否可见</returns>
        public static bool IsVisible(View view, Element elem)
        {
            view.AssertNotNullAndValid("view");
            elem.AssertNotNullAndValid("elem");

            // Same test for an element already in hand, but without the try/catch: if the
            // collector cannot be built for this view, the exception reaches the caller.
            FilteredElementCollector fec = new FilteredElementCollector(view.Document,
                view.Id);
            fec.OfClass(((Object)elem).GetType());
            return fec.ToElementIds().Contains(elem.Id);
        }

        /// <summary>
        /// 判断给定ID集合是否均在视图中可见。如果至少有一个图元不可见，
        /// 返回false。
        /// </summary>
        /// <param name="view">目标视图</param>
        /// <param name="ids">给定ID集合</param>
        /// <returns>给定ID集合是否均可见。</returns>
        public static bool IsAllVisible(View view, IEnumerable<ElementId> ids)
        {
            view.AssertNotNullAndValid("view");
            Common.ArgumentHelperExtensions.AssertNotNullOrEmpty(ids, "ids");

            // 确保所有元素ID都有效
            foreach (ElementId id in ids)
            {
                // Any id with no element in the view's document returns false before a collector
                // is built. A null or empty ids is handed to AssertNotNullOrEmpty before that.
                if (view.Document.GetElement(id) == null)
                {
                    return false;
                }
            }

            FilteredElementCollector fec = null;

            try
            {
                fec = new FilteredElementCollector(view.Document, view.Id);
            }
            catch(Exception)
            {
                return false;
            }

            // 保留各个类型的实例（实例间的ID冲突和类型无关）
            IEnumerable<Element> elems = view.Document.GetElements(ids);
            // Builds one multiclass filter from the classes that GetTypes reports for the
            // elements. A single collector pass then covers every kind of element in ids, instead
            // of one pass per id.
            var idElemTypes = elems.GetTypes().ToList();
            fec.WherePasses(new ElementMulticlassFilter(idElemTypes));

            // 获取视图中最大范围的图元ID集合，再判断传入图元的ID是否均包含
            // 其中。
            ICollection<ElementId> idsInView = fec.ToElementIds();

            // Returns false at the first id missing from the view's set, and true only when every
            // id is found. A duplicate id is simply checked twice.
            foreach (ElementId id in ids)
            {
                if (!idsInView.Contains(id))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 判断给定图元集合是否均在视图中可见。如果至少有一个图元不可见，
        /// 返回false。
        /// </summary>
        /// <param name="view">目标视图</param>
        /// <param name="elems">给定图元集合</param>
        /// <returns>给定图元集合是否均可见</returns>
        internal static bool IsAllVisible(View view, IEnumerable<Element> elems)
        {
            view.AssertNotNullAndValid("view");
            Common.ArgumentHelperExtensions.AssertNotNullOrEmpty(elems, "elems");

            // 确保所有元素都有效
            foreach (Element e in elems)
            {
                // In this overload a null entry returns false instead of failing. IDs are taken
                // from the elements themselves; the remaining steps match the ElementId overload.
                if (e == null)
                {
                    return false;
                }
            }

            FilteredElementCollector fec = null;

            try
            {
                fec = new FilteredElementCollector(view.Document, view.Id);
            }
            catch (Exception)
            {
                return false;
            }

            // 保留各个类型的实例（实例间的ID冲突和类型无关）
            IList<Type> idElemTypes = elems.GetTypes().ToList();
            fec.WherePasses(new ElementMulticlassFilter(idElemTypes));

            // 获取视图中最大范围的图元ID集合，再判断传入图元的ID是否均包含
            // 其中。
            ICollection<ElementId> idsInView = fec.ToElementIds();

            foreach (Element elem in elems)
            {
                if (!idsInView.Contains(elem.Id))
                {
                    return false;
                }
            }

            return true;
        }
        #endregion // bool IsVisible(View view, ElementId)

        #region XYZ ScreenToWorld(View view, Point point)
        /// <summary>
        /// 转换单窗口单视图屏幕坐标系下的二维坐标到给定视图下的世界坐标系
        /// 三维坐标
        /// </summary>
        /// <param name="view">目标视图</param>
        /// <param name="point">屏幕坐标</param>
        /// <returns>世界坐标</returns>
        internal static XYZ ScreenToWorld(View view, System.Drawing.Point point)
        {
            view.AssertNotNullAndValid("view");

            // Both GetUiView flags are false, so only a window already open in the view's document
            // is considered and nothing is activated.
            UIView uiv = GetUiView(view, false, false);
            Autodesk.Revit.DB.Rectangle drawingRect = uiv.GetWindowRectangle();
            // The screen point becomes fractions of the window width and height. For example, Left
            // 100, Right 300 and X 150 give 0.25, while Bottom 400, Top 100 and Y 300 give
            // (300-400)/(100-400) = 1/3.
            double fPercentWidth = (point.X - drawingRect.Left) /
                (double)(drawingRect.Right - drawingRect.Left);
            double fPercentHeight = (point.Y - drawingRect.Bottom) /
                (double)(drawingRect.Top - drawingRect.Bottom);

            // The fractions scale the X and Y extents between zoom corners 0 and 1, measured from
            // corner 0. For example, corners (0,0,0) and (40,30,0) with 0.25 and 1/3 give
            // (10,10,0). Z always stays at corner 0's Z.
            IList<XYZ> viewCorners = uiv.GetZoomCorners();
            XYZ DownLeft = viewCorners[0];
            XYZ viewRange = viewCorners[1] - viewCorners[0];

            XYZ mouseClickLocation = DownLeft + fPercentWidth * viewRange.X * XYZ.BasisX
                + fPercentHeight * viewRange.Y * XYZ.BasisY;
            return mouseClickLocation;
        }
        #endregion // XYZ ScreenToWorld(View view, Point point)

        #region IEnumerable<ElementId> GetElemIds(View v)
        /// <summary>
        /// 获取视图中的所有图元ID
        /// </summary>
        /// <param name="v">目标视图</param>
        /// <returns>图元ID集合</returns>
        internal static IEnumerable<ElementId> GetElemIds(View v)
        {
            v.AssertNotNullAndValid("v");

            // Scoped to view v and restricted to instances, so element types are excluded. The
            // result is the collector's id collection.
            FilteredElementCollector fec
                = new FilteredElementCollector(v.Document, v.Id)
                    .WhereElementIsNotElementType();

            return fec.ToElementIds();
        }
        #endregion // IEnumerable<ElementId> GetElemIds(View v)

        #region IEnumerable<Element> GetElems(View v)
        /// <summary>
        /// 获取视图中的所有图元
        /// </summary>
        /// <param name="v">目标视图</param>
        /// <returns>图元集合</returns>
        internal static IEnumerable<Element> GetElems(View v)
        {
            v.AssertNotNullAndValid("v");

            IEnumerable<ElementId> ids = GetElemIds(v);

            // Resolves each id in v's document and builds the list at once, so callers can
            // enumerate it repeatedly without running the collector again.
            return ids.Select(a => v.Document.GetElement(a)).ToList();
        }
        #endregion // IEnumerable<Element> GetElems(View v)

        #region IEnumerable<Element> GetPhysicalElems(View v)
        /// <summary>
        /// 获取视图中物理上可见的图元
        /// </summary>
        /// <param name="v">目标视图</param>
        /// <returns>图元集合</returns>
        internal static IEnumerable<Element> GetPhysicalElems(View v)
        {
            v.AssertNotNullAndValid("v");

            IEnumerable<Element> elems = GetElems(v);

            // Starts from every non-type element in the view. It drops invalid objects or ids,
            // levels, grids, views, MEP systems, elements whose built-in category is INVALID, and
            // five more categories given by their integer values. The list is built at once.
            return
                (from e in elems
                where e.IsValidObject && e.Id != ElementId.InvalidElementId
                where !(e is Level) && !(e is Grid) && !(e is View) &&
                    !(e is MEPSystem)
                let bic = e.GetBuiltInCategory()
                where bic != BuiltInCategory.INVALID    // 过滤无效类别
                where (int)bic != -2000500 && (int)bic != -2000501
                where (int)bic != -2000278
                where (int)bic != -2000279
                where (int)bic != -2000510
                select e).ToList();
        }
        #endregion // IEnumerable<Element> GetPhysicalElems(View v)

        #region IEnumerable<Element> GetLocationElems(View v)
        internal static IEnumerable<Element> GetLocationElems(View v)
        {
            v.AssertNotNullAndValid("v");

            // 获取视图中的所有图元
            IEnumerable<Element> elemsInView = GetElems(v);

            // 过滤：所有有位置的图元
            IEnumerable<Element> gmtElem =
                from e in elemsInView
                where e != null && e.IsValidObject &&
                    e.Location != null
                select e;

            // Keeps only elements whose Location is a LocationCurve or LocationPoint. Null or
            // invalid elements are filtered out before Location is read.
            return
                (from e in gmtElem
                where e.Location is LocationCurve || e.Location is LocationPoint
                select e).ToList();
        }
        #endregion // IEnumerable<Element> GetLocationElems(View v)

        #region XYZ VisibleCenter(View v)
        /// <summary>
        /// 获取视图中可见图元的几何中心
        /// </summary>
        /// <param name="v">目标视图</param>
        /// <returns>可见图元的几何中心</returns>
        internal static XYZ VisibleCenter(View v)
        {
            v.AssertNotNullAndValid("v");

            // Averages LocationCenterFast over the elements from GetLocationElems. An element
            // whose center is null is skipped and does not add to count.
            IEnumerable<Element> elemsInView = GetLocationElems(v);
            XYZ ret = null;
            // Once the first center is taken, count holds how many centers are in ret. For
            // example, centers x = 0, 6, 3 give ret 0, then count 2 gives 0 + 6/2 = 3, then count
            // 3 gives 3 + 0/3 = 3, the mean of all three.
            int count = 1;

            // If the view has no located elements, or none of them yields a center, ret stays null
            // and the method throws instead of returning a point.
            if (elemsInView.Any())
            {
                foreach (Element e in elemsInView)
                {
                    XYZ center = e.LocationCenterFast();

                    if (center != null)
                    {
                        if (ret == null)
                        {
                            ret = e.LocationCenterFast();
                        }
                        else
                        {
                            // A running mean: each new center moves it by 1/count of the way, so
                            // every center weighs alike.
                            ret = ret + (center - ret) / ++count;
                        }
                    }
                }
            }

            // 判断是否获得合法的中心位置
            if (ret == null)
                throw new Exception("获取视图可见图元的几何中心均值失败。");

            return ret;
        }
        #endregion // XYZ VisibleCenter(View v)

        #region bool HasSketchPlane(View view)
        /// <summary>
        /// 判断给定视图是否具有合法的视图平面，且视图方向和给定的视图方向平行
        /// </summary>
        /// <param name="view">目标视图</param>
        /// <param name="viewDir">给定视图方向</param>
        internal static bool HasSketchPlane(View view, XYZ viewDir)
        {
            view.AssertNotNullAndValid("view");

            // True when the view has a valid sketch plane with a valid plane. A null or
            // zero-length viewDir skips the direction test; otherwise the plane normal must be
            // parallel to viewDir within Constants.AngleTolerance.
            if (view.SketchPlane != null && view.SketchPlane.IsValidObject)
            {
                Plane plane = view.SketchPlane.GetPlane();
                return plane != null && plane.IsValidObject &&
                    (viewDir == null || viewDir.IsZeroLength() ||
                        plane.Normal.IsParallelTo(viewDir, Constants.AngleTolerance));
            }
            return false;
        }
        #endregion // bool HasSketchPlane(View view)

        #region bool IsPlanSection(View v)
        /// <summary>
        /// 判断给定视图是否为平面剖面视图
        /// </summary>
        /// <param name="v">目标视图</param>
        internal static bool IsPlanSection(View v)
        {
            v.AssertNotNullAndValid("v");

            // Only a ViewSection can count, and only when its view direction is parallel to the Z
            // axis within Constants.AngleTolerance; every other view returns false.
            if (v is ViewSection)
            {
                if (v.ViewDirection.IsParallelTo(XYZ.BasisZ, Constants.AngleTolerance))
                    return true;
                return false;
            }
            return false;
        }
        #endregion // bool IsPlanSection(View v)

        #region Pair<double, double> GetPlanRange(ViewPlan vPlan)
        /// <summary>
        /// 获取给定的平面视图沿视图方向的视图范围
        /// </summary>
        /// <param name="vPlan">目标视图</param>
        /// <param name="floorHeight">层高</param>
        /// <returns>视图范围</returns>
        internal static Pair<double, double> GetPlanRange(ViewPlan vPlan, double floorHeight)
        {
            vPlan.AssertValidElement("vPlan");

            // Returns the (bottom, top) elevations of the view range. Floor, structural and area
            // plans go to GetFloorPlanRange, ceiling plans go to GetCeilingPlanRange, and any
            // other type throws. floorHeight is used only when a plane refers to a relative level
            // rather than to a Level element.
            switch (vPlan.ViewType)
            {
                case ViewType.FloorPlan:
                case ViewType.EngineeringPlan:
                case ViewType.AreaPlan:
                    return GetFloorPlanRange(vPlan, floorHeight);
                case ViewType.CeilingPlan:
                    return GetCeilingPlanRange(vPlan, floorHeight);
                default:
                    throw new Exception("GetPlanRange: 传入的视图类别不是平面视图。");
            }
        }

        /// <summary>
        /// 获取一个平面视图沿视图方向的范围
        /// </summary>
        /// <param name="vPlan">目标视图</param>
        /// <param name="floorHeight">层高</param>
        /// <returns>视图范围</returns>
        internal static Pair<double, double> GetFloorPlanRange(
            ViewPlan vPlan, double floorHeight)
        {
            vPlan.AssertNotNullAndValid("vPlan");

            // The type check is repeated because this method is internal and can also be called
            // directly, bypassing GetPlanRange.
            if (vPlan.ViewType != ViewType.AreaPlan &&
                vPlan.ViewType != ViewType.EngineeringPlan &&
                vPlan.ViewType != ViewType.FloorPlan)
            {
                throw new Exception("平面视图不是楼层平面、结构平面"
                    + "或面积平面。");
            }

            Document doc = vPlan.Document;

            double dBottom, dTop;

            // 获取视图范围
            PlanViewRange range = vPlan.GetViewRange();

            // 上表面偏移
            ElementId levelIdTop = range.GetLevelId(PlanViewPlane.TopClipPlane);
            double offsetTop = range.GetOffset(PlanViewPlane.TopClipPlane);

            // These four ids name levels relative to the view rather than a Level element, so
            // GetElement could not resolve them. The top then falls back to GenLevel's elevation
            // plus floorHeight, and offsetTop is not used. For example, GenLevel at 10 and
            // floorHeight 12 give a top of 22.
            if (levelIdTop == PlanViewRange.LevelAbove ||
                levelIdTop == PlanViewRange.Unlimited ||
                levelIdTop == PlanViewRange.LevelBelow ||
                levelIdTop == PlanViewRange.Current)
            {
                // 指向楼层平面关联的标高加层高
                dTop = vPlan.GenLevel.Elevation + floorHeight;
            }
            else
            {
                Level levelTop = doc.GetElement(levelIdTop) as Level;
                // A concrete level id gives that level's elevation plus the top clip offset. For
                // example, a level at 22 with offset -1 gives 21.
                dTop = levelTop.Elevation + offsetTop;
            }

            // 下表面偏移
            ElementId levelIdBottom = range.GetLevelId(
                PlanViewPlane.ViewDepthPlane);
            double offsetBottom = range.GetOffset(
                PlanViewPlane.ViewDepthPlane);

            // The bottom comes from the view depth plane. For the relative ids it is GenLevel's
            // elevation alone, with both offsetBottom and floorHeight left out.
            if (levelIdBottom == PlanViewRange.LevelAbove ||
                levelIdBottom == PlanViewRange.Unlimited ||
                levelIdBottom == PlanViewRange.LevelBelow ||
                levelIdBottom == PlanViewRange.Current)
            {
                // 指向楼层平面主标高
                dBottom = vPlan.GenLevel.Elevation;
            }
            else
            {
                Level level = doc.GetElement(levelIdBottom) as Level;
                dBottom = level.Elevation + offsetBottom;
            }

            // The pair is ordered (bottom, top) here and in the ceiling version.
            return new Pair<double, double>(dBottom, dTop);
        }

        /// <summary>
        /// 获取天花板平面沿视图方向的约束范围
        /// </summary>
        /// <param name="vPlan">目标视图</param>
        /// <param name="floorHeight">层高</param>
        /// <returns>视图方向的约束范围</returns>
        internal static Pair<double, double> GetCeilingPlanRange(
            ViewPlan vPlan, double floorHeight)
        {
            vPlan.AssertNotNullAndValid("vPlan");

            if (vPlan.ViewType != ViewType.CeilingPlan)
                throw new Exception("平面视图不是天花板平面。");

            Document doc = vPlan.Document;

            double dTop, dBottom;

            // 获取视图范围
            PlanViewRange range = vPlan.GetViewRange();

            // 下表面偏移
            ElementId levelIdBottom = range.GetLevelId(
                PlanViewPlane.CutPlane);
            double offsetBottom = range.GetOffset(
                PlanViewPlane.CutPlane);

            // For a ceiling plan the cut plane gives the bottom and the view depth plane gives the
            // top. Unlike the floor plan fallback, this one keeps the offset: for example,
            // GenLevel 10 and offset 7 give 17.
            if (levelIdBottom == PlanViewRange.LevelAbove ||
                levelIdBottom == PlanViewRange.Unlimited ||
                levelIdBottom == PlanViewRange.LevelBelow ||
                levelIdBottom == PlanViewRange.Current)
            {
                // 指向楼层平面主标高加偏移
                dBottom = vPlan.GenLevel.Elevation + offsetBottom;
            }
            else
            {
                Level level = doc.GetElement(levelIdBottom) as Level;
                dBottom = level.Elevation + offsetBottom;
            }

            // 上表面偏移
            ElementId levelIdTop = range.GetLevelId(PlanViewPlane.ViewDepthPlane);
            double offsetTop = range.GetOffset(PlanViewPlane.ViewDepthPlane);

            // The top fallback matches the floor plan: GenLevel's elevation plus floorHeight,
            // ignoring offsetTop.
            if (levelIdTop == PlanViewRange.LevelAbove ||
                levelIdTop == PlanViewRange.Unlimited ||
                levelIdTop == PlanViewRange.LevelBelow ||
                levelIdTop == PlanViewRange.Current)
            {
                // 指向楼层平面关联的标高加层高
                dTop = vPlan.GenLevel.Elevation + floorHeight;
            }
            else
            {
                Level levelTop = doc.GetElement(levelIdTop) as Level;
                dTop = levelTop.Elevation + offsetTop;
            }

            return new Pair<double, double>(dBottom, dTop);
        }
        #endregion // Pair<double, double> GetPlanRange(ViewPlan vPlan)

        #region View3D GetDefaultView3d(Document doc)
        /// <summary>
        /// 返回名称为“{3D}”或“{三维}”的默认三维视图，不存在时返回null。
        /// </summary>
        /// <param name="doc">目标文档</param>
        public static View3D GetDefaultView3d(Document doc)
        {
            doc.AssertNotNull("doc");

            // Names are compared exactly, with no trimming or case folding. Returns the first
            // matching View3D in collector order, or null when none matches.
            return new FilteredElementCollector(doc).OfClass(typeof (View3D)).Cast<View3D>().FirstOrDefault(v =>
                v.Name.Equals("{三维}") || v.Name.Equals("{3D}"));
        }
        #endregion // View3D GetDefaultView3d(Document doc)

        #region View GetView3d(Document doc)
        /// <summary>
        /// 获取文档中名称为“3D”的默认三维视图，当不存在该视图时，返回第一个三
        /// 维视图。
        /// </summary>
        /// <param name="doc">文档</param>
        /// <returns>三维视图</returns>
        public static View3D GetView3d(Document doc)
        {
            doc.AssertNotNull("doc");

            FilteredElementCollector fem = new FilteredElementCollector(doc).OfClass(typeof(View3D));

            IEnumerable<View3D> views = fem.Cast<View3D>();

            // When no view has the default name, the method falls back to whatever View3D the
            // collector yields first. It returns null only when the document has no View3D at all.
            View3D view3d = views.FirstOrDefault(v =>
                v.Name.Equals("{三维}") || v.Name.Equals("{3D}"));

            if (view3d != null)
                return view3d;
            else
                return views.FirstOrDefault();
        }
        #endregion // View GetView3d(Document doc)

        #region void CancelSection(View3D view3d)
        /// <summary>
        /// 取消视图的剖面框效果
        /// </summary>
        /// <param name="view3d"></param>
        public static void CancelSection(View3D view3d)
        {
            view3d.AssertNotNullAndValid("view3d");

            // No transaction is started when the section box is already off. Otherwise one
            // transaction of its own is committed, as in CancelIsolate.
            if (!view3d.IsSectionBoxActive)
                return;

            using (Transaction trans = new Transaction(view3d.Document))
            {
                trans.Start("退出剖面框模式");
                view3d.IsSectionBoxActive = false;
                trans.Commit();
            }
        }
        #endregion // void CancelSection(View3D view3d)

        #region IList<Element> GetSectionBoxElement(View3D view3d)
        /// <summary>
        /// 获取视图的剖面框元素
        /// </summary>
        /// <param name="view3d"></param>
        public static IList<Element> GetSectionBoxElement(View3D view3d)
        {
            view3d.AssertNotNullAndValid("view3d");

            // 获取三维视图中的剖面框元素
            List<Element> sectionBoxElem = new FilteredElementCollector(view3d.Document,
                view3d.Id).OfCategory(BuiltInCategory.OST_SectionBox).ToList();

            return sectionBoxElem;
        }
        #endregion // IList<Element> GetSectionBoxElement(View3D view3d)

        #region bool Close(View view)
        /// <summary>
        /// 关闭给定视图
        /// </summary>
        /// <param name="view">给定视图</param>
        /// <returns>是否成功关闭</returns>
        public static bool Close(View view)
        {
            // Only asserts that view is non-null, not that it is valid. Returns false when
            // GetUiDocument(false) gives no UIDocument or no open window shows the view.
            view.AssertNotNull("view");
            UIDocument uiDoc = view.Document.GetUiDocument(false);

            if (uiDoc == null)
                return false;

            IList<UIView> openedUiViews = uiDoc.GetOpenUIViews();
            UIView uiView = openedUiViews.FirstOrDefault(a
                => a.ViewId == view.Id);

            if (uiView == null)
                return false;

            // The UIView is closed only after it was found among the open windows; true is
            // returned once Close has been called.
            uiView.Close();
            return true;
        }
        #endregion // bool Close(View view)
    }
}
