/*
 * Gathers static helpers around Revit views: naming view types and families, finding or activating
 * the UIView that shows a view, testing whether elements are visible in a view, reading plan view
 * ranges, finding or creating 3D views, and converting between screen pixels and model points.
 * Lookups of open views call UIDocument.GetOpenUIViews and compare each ViewId with the view's id.
 * Visibility tests build a FilteredElementCollector scoped to the view and look for the element id
 * in what it returns. Several helpers read the current document from Workspace, so their results
 * follow whichever document is current. Methods that change the model start and commit their own
 * Transaction, so they must be called where a new transaction may start. The ray cast helpers
 * chain a screen-to-model conversion, a 3D view from GetOrCreateAllVisibleView3d and a
 * ReferenceIntersector.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Common;
using Common.Collections;
using Wintellect.PowerCollections;
using Point = System.Drawing.Point;

namespace RevitCommon
{
    /// <summary>
    /// Holds no state of its own; the current-document helpers read Workspace, and the ray cast
    /// helpers read a view name from AppContext.Global.
    /// </summary>
    public static class ViewUtils
    {
        /// <summary>
        /// 视图族名称
        /// </summary>
        public const string STRUCTUAL_PLAN = "结构平面 (Structual Plan)";
        /// <summary>
        /// Each name pairs the Chinese family name with the English one in parentheses; ToString
        /// below maps ViewType values onto these constants.
        /// </summary>
        public const string FLOOR_PLAN = "楼层平面 (Floor Plan)";
        public const string CEILING_PLAN = "天花板平面 (Ceiling Plan)";
        public const string VIEW_3D = "三维视图 (3D View)";
        public const string BUILDING_ELEVATION = "立面 (Building Elevation)";
        public const string BUILDING_SECTION = "剖面 (Building Section)";
        public const string DETAIL = "绘图视图 (Detail)";
        public const string RENTABLE = "面积平面 (Rentable)";

        /// <summary>
        /// 获取 View 的类别
        /// </summary>
        /// <param name="vt"></param>
        /// <returns></returns>
        public static String ToString(ViewType vt)
        {
            // Undefined gets its own text, and any ViewType not listed, for example
            // ViewType.Schedule, falls through to the default text.
            string strView = string.Empty;
            switch (vt)
            {
                case ViewType.Undefined: strView = "未定义"; break;
                case ViewType.FloorPlan: strView = FLOOR_PLAN; break;
                // EngineeringPlan is the API's name for structural plans, so it maps to the
                // structural plan constant.
                case ViewType.EngineeringPlan: strView = STRUCTUAL_PLAN; break;
                case ViewType.AreaPlan: strView = RENTABLE; break;
                case ViewType.CeilingPlan: strView = CEILING_PLAN; break;
                case ViewType.Elevation: strView = BUILDING_ELEVATION; break;
                case ViewType.Section: strView = BUILDING_SECTION; break;
                case ViewType.Detail: strView = DETAIL; break;
                case ViewType.ThreeD: strView = VIEW_3D; break;
                default: strView = "无"; break;
            }
            return strView;
        }

        /// <summary>
        /// 获取视图族类别
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public static ViewFamily GetViewFamily( View view )
        {
            // A null or deleted view gives Invalid instead of an exception, so callers can test
            // the result without checking the view first.
            if ( ( null == view ) || ( !view.IsValidObject ) )
                return ViewFamily.Invalid;
            // GetElement returns null for an invalid type id or a missing element, and the as cast
            // gives null for a non-ViewFamilyType; both cases reach the final Invalid.
            var fystype = view.Document.GetElement( view.GetTypeId( ) ) as ViewFamilyType;
            if ( fystype != null )
                return fystype.ViewFamily;
            return ViewFamily.Invalid;
        }

        /// <summary>
        /// 获取视图族类型
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public static String GetViewFamilyName( View view )
        {
            // Unlike GetViewFamily, a null view goes to AssertNotNull instead of getting a
            // fallback value; a type that cannot be resolved still gives null.
            ArgumentHelperExtensions.AssertNotNull( view, "view" );
            var typeId = view.GetTypeId( );
            if ( !typeId.IsValid( ) )
                return null;

            var viewType = view.Document.GetElement( typeId ) as ViewFamilyType;
            if ( null == viewType )
                return null;
            return viewType.FamilyName;
        }

        /// <summary>
        /// 获取视图对应的 UIView
        /// </summary>
        /// <param name="view"></param>
        /// <param name="allowActiveView">激活视图</param>
        /// <param name="allowActiveDoc">激活视图所在的文档</param>
        /// <returns></returns>
        public static UIView GetUiView( View view, bool allowActiveView, bool allowActiveDoc )
        {
            ArgumentHelperExtensions.AssertNotNull( view, "view" );
            // Workspace.UiDoc is used only when the view's document and Workspace.Doc map to the
            // same Guid below; every other path works on a different UIDocument.
            var uiDoc = Workspace.UiDoc;
            Guid viewDocGuid, currentDocGuid;
            // Documents are matched by the Guid DocInfoManager holds for each, so if either lookup
            // fails the first branch is skipped even for the same document.
            if ( DocInfoManager.TryGetGuid( view.Document, out viewDocGuid ) &&
                 DocInfoManager.TryGetGuid( Workspace.Doc, out currentDocGuid ) &&
                 viewDocGuid == currentDocGuid )
            {
                // The open views are checked first so that a view that is already open is found
                // without changing which view is active.
                var views = uiDoc.GetOpenUIViews( );
                var uiView = views.FirstOrDefault( a => a.ViewId == view.Id );
                // The view is made active only when allowActiveView is set. Setting ActiveView
                // opens it, so the list is fetched again to pick up the new UIView.
                if ( null == uiView && allowActiveView )
                {
                    uiDoc.ActiveView = view;
                    views = uiDoc.GetOpenUIViews( );
                    uiView = views.FirstOrDefault( a => a.ViewId == view.Id );
                }
                // Still null when the view is not open and allowActiveView is false.
                return uiView;
            }
            // Reached for a view of another document. With allowActiveDoc that document is opened
            // by its PathName and made the active one, which changes the active document for the
            // whole session.
            if ( allowActiveDoc )
            {
                var pathName = view.Document.PathName;
                var newUiDoc = Workspace.UiApp.OpenAndActivateDocument( pathName );
                var views = newUiDoc.GetOpenUIViews( );
                var uiView = views.FirstOrDefault( a => a.ViewId == view.Id );
                if ( null == uiView && allowActiveView )
                {
                    newUiDoc.ActiveView = view;
                    views = newUiDoc.GetOpenUIViews( );
                    uiView = views.FirstOrDefault( a => a.ViewId == view.Id );
                }
                return uiView;
            }
            // With neither flag set, a UIDocument is built over the view's document only to read
            // its open views. Nothing is activated, so null means the view is not open.
            var tmpUiDoc = new UIDocument( view.Document );
            var newViews = tmpUiDoc.GetOpenUIViews( );
            return newViews.FirstOrDefault( a => a.ViewId == view.Id );
        }

        /// <summary>
        /// 从 UIDocument 对象中获取指定的 UIView
        /// </summary>
        /// <param name="uiDoc"></param>
        /// <param name="view"></param>
        /// <returns></returns>
        public static UIView GetUiView( UIDocument uiDoc, View view )
        {
            ArgumentHelperExtensions.AssertNotNull( uiDoc, "uiDoc" );
            ArgumentHelperExtensions.AssertNotNull( view, "view" );
            // Documents are matched by PathName through string.Equals, which is ordinal and
            // case-sensitive. A mismatch throws, while a view that simply is not open returns
            // null.
            if ( !uiDoc.Document.PathName.Equals( view.Document.PathName ) )
                throw new Exception( "传入的 UIDocument 与视图图元不属于同一个文档。" );

            // Linear scan that returns the first open UIView whose ViewId matches, or null.
            var uiViews = uiDoc.GetOpenUIViews( );
            foreach ( var uiView in uiViews )
            {
                if ( uiView.ViewId == view.Id )
                    return uiView;
            }
            return null;
        }

        /// <summary>
        /// 从 UIDocument 对象中获取指定的 UIView
        /// 注意：views 可能不在该指定的 uiDoc 里，此时方法返回 null
        /// </summary>
        /// <param name="uiDoc"></param>
        /// <param name="views"></param>
        /// <returns></returns>
        public static IEnumerable<UIView> GetUiViews( UIDocument uiDoc, IEnumerable<View> views )
        {
            // The result is positional: one slot per input view, null where that view is not open
            // in uiDoc, so callers can pair it index by index with views.
            NaiveArgumentHelperExtensions.AssertValidUiDocument( uiDoc );
            ArgumentHelperExtensions.AssertNotNullOrEmpty( views, "views" );

            IList<UIView> uiViews = null;
            List<UIView> rvt = new List<UIView>( );
            try
            {
                uiViews = uiDoc.GetOpenUIViews( );
                foreach ( View view in views )
                {
                    rvt.Add( uiViews.FirstOrDefault( a => a.ViewId == view.Id ) );
                }
                // Throws only when not one view was found; a partial match is returned with its
                // nulls.
                if ( rvt.All( a => a == null ) )
                {
                    throw new CannotGetUiViewException( "views" );
                }
                // Before the list is handed back, the finally block disposes every open UIView
                // whose ViewId matches no non-null slot. When the exception above is thrown every
                // slot is null, so all of them are disposed.
                return rvt;
            }
            finally
            {
                //释放不再返回的 UIView
                if ( uiViews != null )
                    foreach ( var v in uiViews )
                        if ( !rvt.Any( r => r != null && r.ViewId == v.ViewId ) )
                            v.Dispose( );
            }
        }

        /// <summary>
        /// 获取视图中心
        /// </summary>
        /// <returns></returns>
        public static XYZ Center( UIView uiv )
        {
            ArgumentHelperExtensions.AssertNotNull( uiv, "uiv" );
            var corners = uiv.GetZoomCorners( );
            // GetZoomCorners gives two opposite corners of the visible area in model coordinates,
            // and their midpoint is the centre. For example, corners (0,0,0) and (10,6,0) give
            // (5,3,0).
            return ( corners.First( ) + corners.Last( ) ) / 2;
        }

        /// <summary>
        /// 退出指定视图当前的隔离模式
        /// </summary>
        /// <param name="view"></param>
        public static void CancelIsolate( View view )
        {
            ArgumentHelperExtensions.AssertNotNull( view, "view" );
            // Returning early when no temporary hide/isolate is active avoids committing an empty
            // transaction.
            if ( !( view.IsTemporaryHideIsolateActive( ) ) )
                return;
            // Opens its own transaction, so it cannot run while another transaction is open on the
            // same document.
            using ( var t = new Transaction( view.Document ) )
            {
                t.Start( "退出隔离模式" );
                view.DisableTemporaryViewMode( TemporaryViewMode.TemporaryHideIsolate );
                t.Commit( );
            }
        }

        /// <summary>
        /// 判断视图是否为“ActiveView”
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public static bool IsActive( View view )
        {
            ArgumentHelperExtensions.AssertNotNull( view, "view" );
            // Compares element ids against the ActiveView of the view's own document, which need
            // not be the document the user is looking at.
            return view.Document.ActiveView.Id == view.Id;
        }

        /// <summary>
        /// 判断是否已经打开了当前视图
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public static bool IsOpened( View view )
        {
            ArgumentHelperExtensions.AssertNotNull( view, "view" );
            // Unlike the overloads below, a view from any document other than Workspace.Doc throws
            // NotCurrentDocumentException instead of returning false.
            if ( !view.Document.IsSame( Workspace.Doc ) )
                throw new NotCurrentDocumentException( );

            var uiDoc = Workspace.UiDoc;
            IList<UIView> views = uiDoc.GetOpenUIViews( );
            return views.Any( a => a.ViewId == view.Id );
        }

        /// <summary>
        /// 判断是否已经打开了对应的视图
        /// </summary>
        /// <param name="uiDoc"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        public static bool IsOpened( UIDocument uiDoc, View v )
        {
            // The arguments are not asserted here; uiDoc and v are used directly.
            return uiDoc.GetOpenUIViews( ).Any( a => a.ViewId == v.Id );
        }

        /// <summary>
        /// 判断是否已经打开了对应的视图
        /// </summary>
        /// <param name="uiDoc"></param>
        /// <param name="v"></param>
        /// <param name="uiView"></param>
        /// <returns></returns>
        public static bool IsOpened( UIDocument uiDoc, View v, out UIView uiView )
        {
            // Same lookup as the overload above, but the match is handed back; uiView is null
            // exactly when false is returned.
            var a = uiDoc.GetOpenUIViews( ).FirstOrDefault( b => b.ViewId == v.Id );
            if ( a != null )
            {
                uiView = a;
                return true;
            }
            uiView = null;
            return false;
        }

        /// <summary>
        /// 将视图设置为“Active View”
        /// </summary>
        /// <param name="view"></param>
        /// <returns>是否设置成功（如果传入参数的视图是“活动视图”并且不用重复设置则返回 false）</returns>
        public static bool SetActive( View view )
        {
            ArgumentHelperExtensions.AssertNotNull( view, "view" );
            // Returns false without touching the UI when the view is already active, so the result
            // tells whether a switch happened.
            if ( view.Document.ActiveView.Id == view.Id )
                return false;
            // The switch is made on the UIDocument obtained for the view's own document, not on
            // Workspace.UiDoc.
            var uiDoc = view.Document.GetUiDocument( );
            uiDoc.ActiveView = view;
            return true;
        }

        /// <summary>
        /// 视图中是否可见宿主图元
        /// </summary>
        /// <param name="view"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool IsHostElemVisible( View view, ElementId id )
        {
            ArgumentHelperExtensions.AssertNotNull( view, "view" );
            ArgumentHelperExtensions.AssertNotNull( id, "id" );
            // Templates are rejected because a template cannot scope a collector to its contents.
            if ( view.IsTemplate )
                throw new ArgumentException( "参数不能是视图模板。" );
            var elem = view.Document.GetElement( id );
            // An id that resolves to no element counts as not visible.
            if ( null == elem )
                return false;
            FilteredElementCollector fec;
            try
            {
                // The view-scoped collector constructor throws for views it cannot scope to; that
                // case is answered false instead of being passed on.
                fec = new FilteredElementCollector( view.Document, view.Id );
            }
            catch ( Exception )
            {
                return false;
            }
            // Filtering by the element's runtime class narrows the collector before the id scan;
            // visible here means the id is among the elements the view collector yields.
            fec.OfClass( elem.GetType( ) );
            return fec.Any( a => a.Id == id );
        }

        /// <summary>
        /// 视图中是否可见宿主图元
        /// </summary>
        /// <param name="view"></param>
        /// <param name="elem"></param>
        /// <returns></returns>
        public static bool IsHostElemVisible( View view, Element elem )
        {
            ArgumentHelperExtensions.AssertNotNull( view, "view" );
            ArgumentHelperExtensions.AssertNotNull( elem, "elem" );
            if ( view.IsTemplate )
                throw new ArgumentException( "参数不能是视图模板。" );
            // Unlike the id overload, the element must come from the view's document, and a
            // failing collector constructor is not caught.
            if ( !view.Document.IsSame( elem.Document ) )
                throw new ArgumentException( "View 与 Element 不在同一个文档。" );
            // Scopes to the view and then to the element's runtime class, as the id overload does.
            FilteredElementCollector fec = new FilteredElementCollector( view.Document, view.Id );
            fec.OfClass( elem.GetType( ) );
            return fec.Any( a => a.Id == elem.Id );
        }

        /// <summary>
        /// 判断指定视图是否可见指定图元或者链接模型实例（除了视图需要手动判断外）
        /// 不能站在任何意义去检测剖面图、视图&视图样板（因为不知道图元参数的意义）
        /// </summary>
        /// <param name="view"></param>
        /// <param name="elemWrap"></param>
        /// <returns></returns>
        public static bool IsVisible( View view, ElemWrap elemWrap )
        {
            ArgumentHelperExtensions.AssertNotNull( view, "view" );
            ArgumentHelperExtensions.AssertNotNull( elemWrap, "elemWrap" );
            if ( view.IsTemplate )
                throw new ArgumentException( "参数不能是视图模板。" );
            FilteredElementCollector fec;
            // A linked element is checked either through an export of a 3D view or through its
            // link instance; a host element goes through a class-filtered view collector.
            if ( elemWrap.IsLinked )
            {
                // For a 3D view the whole view is run through a CustomExporter on each call, and
                // visible means the wrap is in the set exported for its link instance.
                var v3d = view as View3D;
                if ( null != v3d )
                {
                    ViewExportContext vec = GetExportContext( v3d );
                    var set = vec.GetInstanceElemWraps( elemWrap.LinkInstanceWrap );
                    return set.Contains( elemWrap );
                }
                // Outside 3D views a linked element counts as visible when its link instance
                // passes the view collector, whatever the element inside the link.
                fec = new FilteredElementCollector( elemWrap.HostDocument, view.Id );
                fec.OfClass( typeof( RevitLinkInstance ) );
            }
                //如果 ElementWrap 对应的是图元
            else
            {
                fec = new FilteredElementCollector( elemWrap.HostDocument, view.Id );
                fec.OfClass( elemWrap.Elem.GetType( ) );
            }

            // The id compared matches the collector built above: the element's own id for a host
            // element, or the link instance id for a linked one.
            if ( !elemWrap.IsLinked )
                return fec.Any( a => a.Id == elemWrap.Id );
            else
                return fec.Any( a => a.Id == elemWrap.LinkInstanceWrap.Id );
        }

        /// <summary>
        /// 视图，是否所有的指定的图元在当前视图中可见
        /// </summary>
        /// <param name="view"></param>
        /// <param name="ids"></param>
        /// <returns></returns>
        public static bool IsAllVisible( View view, ICollection<ElementId> ids )
        {
            ArgumentHelperExtensions.AssertNotNull( view, "view" );
            ArgumentHelperExtensions.AssertNotNullOrEmpty( ids, "ids" );
            if ( view.IsTemplate )
                throw new ArgumentException( "参数不能是视图模板。" );
            // Any id that resolves to no element makes the answer false before a collector is
            // built.
            foreach ( var id in ids )
            {
                var elem = view.Document.GetElement( id );
                if ( null == elem )
                    return false; //不存在的图元永远不可见
            }
            FilteredElementCollector fec;
            try
            {
                fec = new FilteredElementCollector( view.Document, view.Id );
            }
            catch ( Exception )
            {
                return false;
            }
            // One multiclass filter over the types GetTypes reports for all the elements lets a
            // single collector pass serve every id; for example, walls and floors give a filter of
            // two classes.
            var elems = view.Document.GetElements( ids );
            var cs = elems.GetTypes( ).ToList( );
            fec.WherePasses( new ElementMulticlassFilter( cs ) );
            // Visible ids are gathered once, and the answer is true only when every requested id
            // is among them.
            var vids = fec.ToElementIds( );
            return ids.All( a => vids.Contains( a ) );
        }

        /// <summary>
        /// 视图，是否所有的指定的图元在当前视图中可见
        /// </summary>
        /// <param name="view"></param>
        /// <param name="elemWraps"></param>
        /// <returns></returns>
        public static bool IsAllVisible( View view, IEnumerable<ElemWrap> elemWraps )
        {
            ArgumentHelperExtensions.AssertNotNull( view, "view" );
            ArgumentHelperExtensions.AssertNotNullOrEmpty( elemWraps, "elemWraps" );
            if ( view.IsTemplate )
                throw new ArgumentException( "参数不能是视图模板。" );
            // A null entry gives false instead of an exception inside IsVisible.
            if ( elemWraps.Any( a => null == a ) )
                return false;
            // Each wrap goes through IsVisible, so linked wraps in a 3D view repeat the export
            // once per wrap; All stops at the first one not visible.
            return elemWraps.All( a => IsVisible( view, a ) );
        }

        /// <summary>
        /// 将屏幕坐标点转化为 Revit 模型坐标点
        /// </summary>
        /// <param name="view"></param>
        /// <param name="screenPoint"></param>
        /// <returns></returns>
        public static XYZ ScreenToWorld( View view, Point screenPoint )
        {
            ArgumentHelperExtensions.AssertNotNull( view, "view" );

            //获取选定视图
            var uiv = GetUiView( view, false, false );
            // Both flags are off, so the view is neither activated nor opened; a view that is not
            // open ends in NullReferenceException here.
            if ( null == uiv )
                throw new NullReferenceException( );

            //坐标系缩放倍数
            Autodesk.Revit.DB.Rectangle rc = uiv.GetWindowRectangle( );
            // The window rectangle is in screen pixels and the zoom corners are in model units;
            // their diagonals give the scale between them.
            IList<XYZ> zoomCorners = uiv.GetZoomCorners( );
            XYZ basePoint = new XYZ( screenPoint.X, screenPoint.Y, 0 );
            XYZ leftBottom = new XYZ( rc.Left, rc.Bottom, 0 );
            XYZ rightTop = new XYZ( rc.Right, rc.Top, 0 );
            // zoomFactor is model length per pixel: a zoom diagonal of 100 over a window diagonal
            // of 500 pixels gives 0.2.
            double zoomFactor = zoomCorners[ 0 ].DistanceTo( zoomCorners[ 1 ] ) / leftBottom.DistanceTo( rightTop );

            //计算结果
            double distanceX = ( screenPoint.X - leftBottom.X ) * zoomFactor;
            // Screen Y grows downward, so the vertical offset is the bottom edge minus the point.
            // With bottom 800, point Y 300 and factor 0.2 this gives 100 model units up; X is
            // measured from the left edge in the same way.
            double distanceY = ( leftBottom.Y - screenPoint.Y ) * zoomFactor;
            XYZ up = view.UpDirection;
            XYZ right = view.RightDirection;
            double d = basePoint.DistanceTo( leftBottom ) * zoomFactor;
            // The offsets are laid along the view's right and up directions from the first zoom
            // corner, so the result lies in the view plane through that corner.
            return zoomCorners[ 0 ] + right * distanceX + up * distanceY;
        }

        /// <summary>
        /// 获取视图中图元 ID（局限性：不能返回视图专有图元）
        /// 
        /// 好处：可快速获取视图中的图元，用于测试
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        internal static ICollection<ElementId> GetElemIds( View v )
        {
            ArgumentHelperExtensions.AssertNotNull( v, "v" );

            // Element types are excluded, so only instances the view collector returns are listed.
            FilteredElementCollector fec = new FilteredElementCollector( v.Document, v.Id ).WhereElementIsNotElementType( );
            return fec.ToElementIds( );
        }

        /// <summary>
        /// 获取视图中的图元（Element）
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        internal static IList<Element> GetElems( View v )
        {
            ArgumentHelperExtensions.AssertNotNull( v, "v" );

            var eds = GetElemIds( v );
            // Each id is resolved in the view's document, keeping the collector's order.
            return eds.Select( a => v.Document.GetElement( a ) ).ToList( );
        }

        /// <summary>
        /// 视图中真实存在的图元（去除视图独有图元）
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        internal static IEnumerable<Element> GetPhysicalElems( View v )
        {
            ArgumentHelperExtensions.AssertNotNull( v, "v" );

            var elems = GetElems( v );
            // Drops invalid elements; levels, grids, views and MEP systems; elements whose
            // GetBuiltInCategory result is INVALID; cameras, views and viewports; and two
            // categories given only by number. ToList runs the filter once, at call time.
            return elems.Where( a => a.IsValidObject && a.Id != ElementId.InvalidElementId )
                .Where( a => !( a is Level ) && !( a is Grid ) && !( a is Autodesk.Revit.DB.View ) &&
                             !( a is MEPSystem ) ).Select( a => new
                             {
                                 ee = a,
                                 bic = a.GetBuiltInCategory( )
                             } ).Where( a => a.bic != BuiltInCategory.INVALID )
                .Where( a => a.bic != BuiltInCategory.OST_Cameras && a.bic != ( BuiltInCategory )( -2000501 ) )
                .Where( a => a.bic != ( BuiltInCategory )( -2000278 ) )
                .Where( a => a.bic != BuiltInCategory.OST_Views )
                .Where( a => a.bic != BuiltInCategory.OST_Viewports ).Select( a => a.ee ).ToList( );
        }

        /// <summary>
        /// 视图中真实存在的图元
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        internal static IEnumerable<Element> GetLocationElems( View v )
        {
            ArgumentHelperExtensions.AssertNotNull( v, "v" );

            var elems = GetElems( v );
            // Keeps only elements placed by a curve or a point, which are the ones VisibleCenter
            // takes centres from.
            return elems.Where( a => a != null && a.IsValidObject && a.Location != null ).Where( a => a.Location is LocationCurve || a.Location is LocationPoint ).ToList( );
        }

        /// <summary>
        /// 视图中可见图元的几何中心均值
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        internal static XYZ VisibleCenter( View v )
        {
            ArgumentHelperExtensions.AssertNotNull( v, "v" );

            var elems = GetLocationElems( v );

            //visible center
            XYZ vc = null;
            // count starts at 1 because the first centre seeds vc directly, and the next one
            // divides by 2. For centres 0, 4 and 8 on one axis: 0, then 0+(4-0)/2=2, then
            // 2+(8-2)/3=4.
            var count = 1;
            // Each new center moves the running mean by 1/count of the way, so every element weighs
            // alike. Elements with no center are skipped. If none is found, it throws.
            if ( elems.Any( ) )
            {
                foreach ( var e in elems )
                {
                    var c = e.LocationCenterFast( );
                    if ( c != null )
                    {
                        if ( vc == null )
                        {
                            // The seed does not advance count, so the second centre is weighted by
                            // one half.
                            vc = e.LocationCenterFast( );
                        }
                        else
                        {
                            // The prefix increment updates count before the division, so the n-th
                            // centre found moves the mean by 1/n of its distance.
                            vc = vc + ( c - vc ) / ++count;
                        }
                    }
                }
            }
            if ( vc == null )
            {
                throw new Exception( "获取视图可见图元的几何中心均值失败。" );
            }
            return vc;
        }

        /// <summary>
        /// 视图是否包含草图平面
        /// </summary>
        /// <param name="view"></param>
        /// <param name="viewDir">视图剖面方向（方向向量自动单位化）</param>
        /// <returns></returns>
        internal static bool HasSketchPlane( View view, XYZ viewDir )
        {
            ArgumentHelperExtensions.AssertNotNull( view, "view" );
            // A missing or deleted sketch plane gives false before its plane is read.
            if ( view.SketchPlane == null || !view.SketchPlane.IsValidObject )
                return false;
            var plane = view.SketchPlane.GetPlane( );
            // A null or zero-length viewDir skips the direction test, so any valid plane counts;
            // otherwise the plane normal must pass IsParallelTo against viewDir.
            return plane != null && plane.IsValidObject &&
                   ( viewDir == null || viewDir.IsZeroLength( ) || plane.Normal.IsParallelTo( viewDir ) );
        }

        /// <summary>
        /// 是否是平面图剖面视图
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        internal static bool IsPlanSection( View v )
        {
            ArgumentHelperExtensions.AssertNotNull( v, "v" );
            var vt = v as ViewSection;
            // Only ViewSection instances can qualify, and only when their view direction is
            // parallel to the Z axis; every other view, ViewPlan included, gives false.
            if ( null != vt )
                if ( v.ViewDirection.IsParallelTo( XYZ.BasisZ ) ) //必须与基线“平行”（夹角小于 0.1°）
                    return true;
            return false;
        }

        /// <summary>
        /// 平面视图裁剪范围
        /// </summary>
        /// <param name="vPlan"></param>
        /// <param name="floorHeight"></param>
        /// <returns>顶部裁剪线标高、底部裁剪线标高（用于表达“视图范围”上的标高，可理解为“视图绘制图元范围”）</returns>
        internal static Pair<double, double> GetPlanRange( ViewPlan vPlan, double floorHeight )
        {
            NaiveArgumentHelperExtensions.AssertValidElement( vPlan, "vPlan" );
            var t = vPlan.ViewType;
            // Ceiling plans go to GetCeilingPlanRange; floor, structural and area plans go to
            // GetFloorPlanRange. Any other ViewType throws after the switch.
            switch ( t )
            {
                case ViewType.CeilingPlan:
                    return GetCeilingPlanRange( vPlan, floorHeight );

                case ViewType.FloorPlan:
                case ViewType.EngineeringPlan:
                case ViewType.AreaPlan:
                    return GetFloorPlanRange( vPlan, floorHeight );

                default:
                    break;
            }
            throw new Exception( "GetPlanRange: 传入的视图类别不是平面视图。" );
        }

        /// <summary>
        /// 楼层平面视图裁剪范围
        /// </summary>
        /// <param name="vPlan"></param>
        /// <param name="floorHeight"></param>
        /// <returns>顶部裁剪线标高、底部裁剪线标高（用于表达“视图范围”上的标高，可理解为“视图绘制图元范围”）</returns>
        internal static Pair<double, double> GetFloorPlanRange( ViewPlan vPlan, double floorHeight )
        {
            ArgumentHelperExtensions.AssertNotNull( vPlan, "vPlan" );
            switch ( vPlan.ViewType )
            {
                case ViewType.AreaPlan:
                case ViewType.EngineeringPlan:
                case ViewType.FloorPlan:
                    break;

                default:
                    throw new Exception( "平面视图不是楼层平面、结构平面或面积平面。" );
            }

            Document doc = vPlan.Document;

            double bottom, top;

            // top comes from the cut plane. For a level id that is not one of the PlanViewRange
            // special ids, top is that level's elevation plus the cut offset.
            PlanViewRange pvr = vPlan.GetViewRange( );
            ElementId id = pvr.GetLevelId( PlanViewPlane.CutPlane );
            double offsetCut = pvr.GetOffset( PlanViewPlane.CutPlane );
            // LevelAbove, Unlimited, LevelBelow and Current name no real Level, so they cannot be
            // passed to GetElement for an elevation.
            if ( id == PlanViewRange.LevelAbove || id == PlanViewRange.Unlimited ||
                 id == PlanViewRange.LevelBelow || id == PlanViewRange.Current )
            {
                // For a special id the cut offset is not used: a level elevation of 10 with
                // floorHeight 12 gives a top of 22.
                top = vPlan.GenLevel.Elevation + floorHeight;
            }
            else
            {
                Level l = doc.GetElement( id ) as Level;
                top = l.Elevation + offsetCut;
            }

            // bottom comes from the view depth plane. A special id gives the view's level
            // elevation itself; otherwise it is the depth level's elevation plus its offset, for
            // example 10 with -1 gives 9.
            ElementId botId = pvr.GetLevelId( PlanViewPlane.ViewDepthPlane );
            double botOffset = pvr.GetOffset( PlanViewPlane.ViewDepthPlane );
            if ( botId == PlanViewRange.LevelAbove || botId == PlanViewRange.Unlimited ||
                 botId == PlanViewRange.LevelBelow || botId == PlanViewRange.Current )
            {
                bottom = vPlan.GenLevel.Elevation;
            }
            else
            {
                Level l = doc.GetElement( botId ) as Level;
                bottom = l.Elevation + botOffset;
            }

            // Pair order is bottom first, then top.
            return new Pair<double, double>( bottom, top );
        }

        /// <summary>
        /// 天花板平面视图裁剪范围
        /// </summary>
        /// <param name="vPlan"></param>
        /// <param name="floorHeight"></param>
        /// <returns>顶部裁剪线标高、底部裁剪线标高（用于表达“视图范围”上的标高，可理解为“视图绘制图元范围”）</returns>
        internal static Pair<double, double> GetCeilingPlanRange( ViewPlan vPlan, double floorHeight )
        {
            ArgumentHelperExtensions.AssertNotNull( vPlan, "vPlan" );
            switch ( vPlan.ViewType )
            {
                case ViewType.CeilingPlan:
                    break;

                default:
                    throw new Exception( "平面视图不是天花板平面。" );
            }

            Document doc = vPlan.Document;

            double bottom, top;

            PlanViewRange pvr = vPlan.GetViewRange( );
            // The first value of the pair comes from the top clip plane. Here the offset is added
            // in both branches: with a special id it goes onto the view's own level, otherwise
            // onto the referenced level.
            ElementId id = pvr.GetLevelId( PlanViewPlane.TopClipPlane );
            double offset = pvr.GetOffset( PlanViewPlane.TopClipPlane );
            // The same four special ids as in GetFloorPlanRange decide whether a Level is looked
            // up.
            if ( id == PlanViewRange.LevelAbove || id == PlanViewRange.Unlimited ||
                 id == PlanViewRange.LevelBelow || id == PlanViewRange.Current )
            {
                bottom = vPlan.GenLevel.Elevation + offset;
            }
            else
            {
                Level l = doc.GetElement( id ) as Level;
                bottom = l.Elevation + offset;
            }

            // The second value comes from the view depth plane. A special id gives the view's
            // level elevation plus floorHeight; otherwise it is that level's elevation plus the
            // depth offset.
            ElementId botId = pvr.GetLevelId( PlanViewPlane.ViewDepthPlane );
            double botOffset = pvr.GetOffset( PlanViewPlane.ViewDepthPlane );
            if ( botId == PlanViewRange.LevelAbove || botId == PlanViewRange.Unlimited ||
                 botId == PlanViewRange.LevelBelow || botId == PlanViewRange.Current )
            {
                top = vPlan.GenLevel.Elevation + floorHeight;
            }
            else
            {
                Level l = doc.GetElement( botId ) as Level;
                top = l.Elevation + botOffset;
            }

            // The pair holds the values named bottom and top above, in that order.
            return new Pair<double, double>( bottom, top );
        }

        /// <summary>
        /// 获取指定名字的视图
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static View GetViewByName( Document doc, string name )
        {
            ArgumentHelperExtensions.AssertNotNull( doc, "doc" );
            ArgumentHelperExtensions.AssertNotNullOrEmpty( name, "name" );

            // Returns the first view in collector order whose name OrdinalEquals matches with its
            // flag set. View templates are not filtered out, so a template with that name can be
            // returned.
            return
                new FilteredElementCollector( doc ).OfClass( typeof( View ) ).Cast<View>( )
                    .FirstOrDefault( a => a.Name.OrdinalEquals( name, true ) );
        }

        /// <summary>
        /// 创建第 0 个 view3d 的实例
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static View3D CreateView3d( Document doc, string name = null )
        {
            // Uses the first ThreeDimensional ViewFamilyType that GetFirstView3dFamilyType finds.
            var vft = GetFirstView3dFamilyType( doc );
            using ( Transaction t = new Transaction( doc ) )
            {
                t.Start( "创建三维视图" );
                var view3d = View3D.CreateIsometric( doc, vft.Id );
                // An empty or null name leaves the default name Revit gives the new view.
                if ( !name.IsNullOrEmpty( ) )
                {
                    view3d.Name = name;
                }
                // If setting Name throws, for example because the name is taken, the transaction
                // is disposed without a commit and the new view is rolled back.
                t.Commit( );
                return view3d;
            }
        }

        /// <summary>
        /// 是否是{三维}默认视图
        /// </summary>
        /// <param name="view3d"></param>
        /// <returns></returns>
        public static bool IsDefaultView3d( View3D view3d )
        {
            // Matches the default 3D view by its exact name in Chinese or English, case-sensitive.
            // A null view makes both sides null and gives false.
            return string.Equals( view3d?.Name, "{三维}", StringComparison.Ordinal ) ||
                   string.Equals( view3d?.Name, "{3D}", StringComparison.Ordinal );
        }

        /// <summary>
        /// 获取 Default3dView
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static View3D GetDefaultView3d( Document doc )
        {
            ArgumentHelperExtensions.AssertNotNull( doc, "doc" );

            // Tries the Chinese default name first, then the English one. A non-3D view with
            // either name becomes null through the as cast, so the next lookup is tried.
            return GetViewByName( doc, "{三维}" ) as View3D
                   ?? GetViewByName( doc, "{3D}" ) as View3D;
        }

        /// <summary>
        /// 获取第 0 个 view3d
        /// </summary>
        /// <returns></returns>
        public static View3D GetView3d( Document doc )
        {
            ArgumentHelperExtensions.AssertNotNull( doc, "doc" );

            var dv = GetDefaultView3d( doc );
            if ( null != dv )
                return dv;
            // The fallback is the first View3D in collector order, which can be a template or a
            // perspective view; the result is null when the document has no 3D view.
            return
                new FilteredElementCollector( doc ).OfClass( typeof( View3D ) ).Cast<View3D>( ).FirstOrDefault( );
        }

        /// <summary>
        /// 创建 View3d 全可视的三维视图
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static View3D GetOrCreateAllVisibleView3d( Document doc, string name )
        {
            ArgumentHelperExtensions.AssertNotNull( doc, "doc" );
            ArgumentHelperExtensions.AssertNotNullOrEmpty( name, "name" );

            var view = GetViewByName( doc, name );
            // An existing 3D view with this name is returned as it is; the detail, style and
            // projection settings below are not applied to it again.
            if ( null != view )
            {
                var v3d = view as View3D;
                if ( null != v3d )
                    return v3d;
                // A non-3D view holding the name is deleted in its own transaction so the new view
                // can take that name.
                using ( Transaction t = new Transaction( doc ) )
                {
                    t.Start( "删除视图 " + name );
                    doc.Delete( view.Id );
                    t.Commit( );
                }
            }
            // The creation runs in a second transaction, so if it fails the deletion above stays
            // committed.
            var vft = GetFirstView3dFamilyType( doc );
            using ( Transaction t = new Transaction( doc ) )
            {
                t.Start( "创建三维视图" );
                var iView3d = View3D.CreateIsometric( doc, vft.Id );
                iView3d.Name = name;
                // The new view gets fine detail, realistic display and an isometric projection.
                iView3d.DetailLevel = ViewDetailLevel.Fine;
                iView3d.DisplayStyle = DisplayStyle.Realistic;
                if ( iView3d.IsPerspective )
                    iView3d.ToggleToIsometric( );
                t.Commit( );
                return iView3d;
            }
        }

        /// <summary>
        /// 获取第 0 个 ViewFamilyType
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static ViewFamilyType GetFirstView3dFamilyType( Document doc )
        {
            ArgumentHelperExtensions.AssertNotNull( doc, "doc" );

            FilteredElementCollector fec = new FilteredElementCollector( doc );
            fec = fec.OfClass( typeof( ViewFamilyType ) );
            // The collector is already limited to ViewFamilyType, so the let cast yields a usable
            // value; the first ThreeDimensional one is returned, or null when there is none.
            var vfts = from f in fec
                       let vft = f as ViewFamilyType
                       where vft.ViewFamily == ViewFamily.ThreeDimensional
                       select vft;
            return vfts.FirstOrDefault( );
        }

        /// <summary>
        /// 退出视图剖切框模式
        /// </summary>
        /// <param name="view3d"></param>
        public static void CancelSection( View3D view3d )
        {
            ArgumentHelperExtensions.AssertNotNull( view3d, "view3d" );

            // The early return avoids committing an empty transaction when no section box is
            // active.
            if ( !view3d.IsSectionBoxActive )
                return;
            using ( Transaction t = new Transaction( view3d.Document ) )
            {
                t.Start( "退出剖面框模式" );
                view3d.IsSectionBoxActive = false;
                t.Commit( );
            }
        }

        /// <summary>
        /// 获取剖面框内全部图元（在剖面框模式判断一个图元是否可见可用于测试）
        /// </summary>
        /// <param name="view3d"></param>
        /// <returns></returns>
        public static IList<Element> GetSectionBoxElements( View3D view3d )
        {
            ArgumentHelperExtensions.AssertNotNull( view3d, "view3d" );

            // Returns the elements of category OST_SectionBox that the view-scoped collector
            // yields.
            FilteredElementCollector fec = new FilteredElementCollector( view3d.Document, view3d.Id ).OfCategory(
                BuiltInCategory.OST_SectionBox );
            return fec.ToList( );
        }

        /// <summary>
        /// 关闭视图
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public static bool Close( View view )
        {
            ArgumentHelperExtensions.AssertNotNull( view, "view" );

            var uiDoc = view.Document.GetUiDocument( );
            // Returns false when no UIDocument is found for the view's document.
            if ( null == uiDoc )
                return false;
            var uiviews = uiDoc.GetOpenUIViews( );
            var uiv = uiviews.FirstOrDefault( a => a.ViewId == view.Id );
            if ( null == uiv )
                return false;
            // Returns true once Close has been called on the open UIView; a view that was not open
            // gave false above.
            uiv.Close( );
            return true;
        }

        /// <summary>
        /// 获取视图中未隐藏的链接模型实例
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public static IList<RevitLinkInstance> GetLinkInstances( View view )
        {
            ArgumentHelperExtensions.AssertNotNull( view, "view" );

            // Keeps the link instances for which IsHidden reports false in this view, drawn from
            // every link instance of the view's document.
            var rvt = view.Document.GetLinkInstances( );
            return rvt.Where( a => !a.IsHidden( view ) ).ToList( );
        }

        /// <summary>
        /// 能渲染图元的全部视图
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static IEnumerable<View> FindAllViewsThatCanDisplayElements( Document doc )
        {
            var filter = new ElementMulticlassFilter( new List<Type>( ) { typeof( View3D ), typeof( ViewPlan ), typeof( ViewSection ) } );
            // The class filter admits 3D, plan and section views and then drops templates, so
            // drafting views, sheets and schedules are left out.
            return new FilteredElementCollector( doc ).WherePasses( filter ).Cast<View>( ).Where( a => !( a.IsTemplate ) );
        }

        /// <summary>
        /// “所有图元都可见”的视图
        /// </summary>
        /// <param name="elements"></param>
        /// <returns></returns>
        public static IEnumerable<View> FindAllViewsWhereAllElementsVisible( this IList<Element> elements )
        {
            ArgumentHelperExtensions.AssertNotNullOrEmpty( elements, "elements" );

            // Every element is assumed to share the first element's document; the views and
            // collectors all come from it.
            var doc = elements.First( ).Document;
            var views = FindAllViewsThatCanDisplayElements( doc );
            var ids = elements.Select( a => a.Id ).ToList( );
            // The query is deferred: nothing is collected until the result is enumerated, and each
            // enumeration builds one collector of non-type ids per view again.
            var rvt1 = from a in views
                       let elementIds = new FilteredElementCollector( doc, a.Id ).WhereElementIsNotElementType( ).ToElementIds( )
                       select new { view = a, idList = elementIds };
            // A view passes when none of the requested ids is missing from its collected ids.
            var rvt2 = from a in rvt1
                       where !( from x in ids
                                where !a.idList.Contains( x )
                                select x ).Any( )
                       select a.view;
            return rvt2;
        }

        /// <summary>
        /// 屏幕点转化为坐标点（测试）
        /// </summary>
        /// <param name="view"></param>
        /// <param name="screenPoint"></param>
        /// <returns></returns>
        public static ReferenceWithContext GetRayCastContext( View view, Point screenPoint )
        {
            ArgumentHelperExtensions.AssertNotNull( view, "view" );

            XYZ point = ViewExtensions.ScreenToWorld( view, screenPoint );
            // The ray starts 1000 units along the view direction from the converted point and is
            // cast back the opposite way, so hits on both sides of the view plane within that
            // distance are found.
            XYZ direction = view.ViewDirection;
            //宿主屏幕坐标点沿着视图方向投射 1km
            XYZ point2 = point + ( 1000 * direction );

            bool isAllVisibleView;
            // ReferenceIntersector needs a View3D. The filter stays SelectableInViewFilter on the
            // original view, so hits are limited to what can be selected there.
            ReferenceIntersector ri = CreateReferenceIntersector( view, out isAllVisibleView );
            // Links are searched only when the passed view itself is 3D; for other views the
            // substitute 3D view is used without links.
            ri.FindReferencesInRevitLinks = isAllVisibleView;
            return ri.FindNearest( point2, -( direction ) );
        }

        /// <summary>
        /// 屏幕点转化为坐标点，并返回该坐标点对应的视图中的多个图元（测试）
        /// </summary>
        /// <param name="view"></param>
        /// <param name="screenPoint"></param>
        /// <returns></returns>
        public static IList<ReferenceWithContext> GetRayCastContexts( View view, Point screenPoint )
        {
            ArgumentHelperExtensions.AssertNotNull( view, "view" );

            XYZ point = ViewExtensions.ScreenToWorld( view, screenPoint );
            XYZ direction = view.ViewDirection;
            //宿主屏幕坐标点沿着视图方向投射 1km
            XYZ point2 = point + ( 1000 * direction );

            bool isAllVisibleView;
            ReferenceIntersector ri = CreateReferenceIntersector( view, out isAllVisibleView );
            ri.FindReferencesInRevitLinks = isAllVisibleView;
            // Find returns every hit along the ray, not only the nearest as FindNearest does.
            return ri.Find( point2, -( direction ) );
        }

        private static ReferenceIntersector CreateReferenceIntersector( View a, out bool isAllVisibleView )
        {
            // isAllVisibleView reports whether the passed view was itself 3D, which the callers
            // use to decide on searching links.
            View3D v3D = a as View3D;
            if ( null != v3D )
            {
                isAllVisibleView = true;
            }
            else
            {
                isAllVisibleView = false;
                // Any non-3D view falls back to the 3D view named by
                // AppContext.Global.RayCastHitViewName, which may be created or replaced inside
                // transactions.
                v3D = ViewUtils.GetOrCreateAllVisibleView3d( a.Document, AppContext.Global.RayCastHitViewName );
            }

            if ( null == v3D )
                return null;

            return new ReferenceIntersector(
                                             new SelectableInViewFilter( a.Document, a.Id ),
                                             FindReferenceTarget.Element, v3D );
        }

        /// <summary>
        /// 获取一个 View 对应的 ViewExportContext 对象
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public static ViewExportContext GetExportContext( View view )
        {
            ArgumentHelperExtensions.AssertNotNull( view, "view" );

            var doc = view.Document;
            // The context collects what the exporter reports; IsVisible reads it afterwards
            // through GetInstanceElemWraps.
            var vec = new ViewExportContext( doc );
            var ce = new CustomExporter( doc, vec );
            // Geometry output is turned off and the export stops at the first error.
            ce.IncludeGeometricObjects = false;
            ce.ShouldStopOnError = true;
            var view3d = view as View3D;
            // The type check comes after the exporter is set up, so a non-3D view still gets an
            // exporter built before the ArgumentException.
            if ( null != view3d )
            {
                ce.Export( view3d );
                return vec;
            }
            throw new ArgumentException( "View 类型不正确，必须是 View3D。" );
        }

        /// <summary>
        /// 视图是否能过作为 Tag 的视图
        /// </summary>
        /// <param name="view"></param>
        /// <param name="createSketchPlane"></param>
        /// <returns></returns>
        public static bool IsTagable( View view, bool createSketchPlane = true )
        {
            ArgumentHelperExtensions.AssertNotNull( view, "view" );
            const string s = "创建工作平面";
            var view3D = view as View3D;
            // A 3D view qualifies only when locked; other views must be plan or section views.
            if ( null != view3D )
            {
                //之所以将 View3D 设置为未锁定状态，是因为某些特殊用途的三维视图根本不可能锁定
                if ( !view3D.IsLocked )
                    return false;
            }
            // Views that are neither 3D, plan nor section are rejected before any sketch plane
            // work.
            if ( null == view3D && !( view is ViewPlan ) && !( view is ViewSection ) )
                return false;

            // An existing sketch plane is enough; its orientation is not checked.
            if ( view.SketchPlane != null )
                return true;

            // With createSketchPlane false the view is accepted without a sketch plane, so true
            // here does not mean one exists.
            if ( !createSketchPlane )
                return true;
            //更新工作平面
            var t = new Transaction( view.Document, s );
            try
            {
                t.Start( );
                // The new plane passes through the view origin with the view direction as its
                // normal.
                Plane pl = PlaneRevit.CreateByNormalAndOrigin( view.ViewDirection, view.Origin );
                var ns = SketchPlane.Create( view.Document, pl );
                view.SketchPlane = ns;
                t.Commit( );
                return true;
            }
            catch ( Exception )
            {
                // The transaction is not in a using block, so a started one is rolled back by hand
                // before false is reported.
                if ( t.HasStarted( ) )
                    t.RollBack( );
                return false;
            }
        }

        /// <summary>
        /// 是否是 ViewPlan，包含楼层平面视图（ViewType.FloorPlan）、天花板平面视图（ViewType.CeilingPlan）和结构平面图（ViewType.EngineeringPlan）
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public static bool IsPlaneView( View view )
        {
            ArgumentHelperExtensions.AssertNotNull( view, "view" );

            ViewType vt = view.ViewType;
            // AreaPlan is not included here, though GetPlanRange accepts it.
            return vt == ViewType.FloorPlan || vt == ViewType.CeilingPlan || vt == ViewType.EngineeringPlan;
        }

        /// <summary>
        /// 是否剖面视图，包含详图（ViewType.Detail）和剖面（ViewType.Section）
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public static bool IsSectionView( View view )
        {
            ArgumentHelperExtensions.AssertNotNull( view, "view" );

            ViewType vt = view.ViewType;
            // Elevation views are not counted as section views here.
            return vt == ViewType.Detail || vt == ViewType.Section;
        }

        /// <summary>
        /// 获取指定视图的模板视图
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public static View GetTemplateView( View view )
        {
            ArgumentHelperExtensions.AssertNotNull( view, "view" );

            var id = view.ViewTemplateId;
            // An invalid template id gives null without a lookup; a template id that does not
            // resolve to a View also gives null.
            if ( !id.IsValid( ) )
                return null;
            return view.Document.GetElement( id ) as View;
        }

        /// <summary>
        /// 获取 ModelPoint 在指定视图中的投影点（转换为投影平面上的点）
        /// </summary>
        /// <param name="view"></param>
        /// <param name="sketchPlane"></param>
        /// <param name="modelPoint"></param>
        /// <returns></returns>
        public static XYZ GetProjectPointOnSketchPlane( View view, SketchPlane sketchPlane, XYZ modelPoint )
        {
            ArgumentHelperExtensions.AssertNotNull( view, "view" );
            ArgumentHelperExtensions.AssertNotNull( sketchPlane, "sketchPlane" );
            ArgumentHelperExtensions.AssertNotNull( modelPoint, "modelPoint" );

            var plane = sketchPlane.GetPlane( );
            // The model point is carried along the view direction until it meets the sketch
            // plane's plane.
            return plane.Intersect( modelPoint, view.ViewDirection ); //指定射线和 plane 的交点
        }

        /// <summary>
        /// 获取 ModelPoint 在指定视图中的投影点（转换为投影平面上的点）
        /// </summary>
        /// <param name="view"></param>
        /// <param name="sketchPlane"></param>
        /// <param name="screenPoint">模型点的屏幕坐标</param>
        /// <returns></returns>
        public static XYZ GetProjectPointOnSketchPlane( View view, SketchPlane sketchPlane, Point screenPoint )
        {
            var plane = sketchPlane.GetPlane( );
            // Same projection, starting from the model point that ViewExtensions.ScreenToWorld
            // gives for the pixel; this overload does not assert its arguments.
            var modelPoint = ViewExtensions.ScreenToWorld( view, screenPoint );
            return plane.Intersect( modelPoint, view.ViewDirection ); //指定射线和 plane 的交点
        }

        /// <summary>
        /// 视图中模型坐标点的屏幕坐标点
        /// </summary>
        /// <param name="view"></param>
        /// <param name="modelPoint"></param>
        /// <returns></returns>
        public static Point GetScreenPointFromModelPoint( View view, XYZ modelPoint )
        {
            UIView uiv = view.GetUiView( false, false );
            Autodesk.Revit.DB.Rectangle rc = uiv.GetWindowRectangle( );
            var zoomCorners = uiv.GetZoomCorners( );
            var left = zoomCorners[ 0 ]; //左下角点
            var right = zoomCorners[ 1 ]; //右上角点
            var d = right.Subtract( left ).GetLength( );
            // ag is the window's diagonal angle: a 400 by 300 pixel window gives atan(0.75), about
            // 36.87 degrees.
            var ag = Math.Atan( 1.0 * Math.Abs( rc.Top - rc.Bottom ) / Math.Abs( rc.Right - rc.Left ) ); //夹角
            // The zoom diagonal d is split by that angle into the visible model width and height;
            // for d = 50 and that window they are 40 and 30.
            var hCad = Math.Abs( d * Math.Cos( ag ) ); //模型坐标系
            var vCad = Math.Abs( d * Math.Sin( ag ) ); //模型坐标系
            XYZ up = view.UpDirection;
            XYZ rightDirection = view.RightDirection;
            //从模型坐标转换为屏幕坐标
            var p1 = modelPoint.Subtract( left );
            // Distances from the first zoom corner along the right and up directions are taken as
            // absolute values.
            var wdRight = Math.Abs( rightDirection.DotProduct( p1 ) ); //模型坐标系
            var p2 = modelPoint.Subtract( left );
            var wdUp = Math.Abs( up.DotProduct( p2 ) ); //模型坐标系
            // Each distance becomes a fraction of the visible model width or height; for example,
            // 20 of 40 gives 0.5.
            var newXPer = wdRight / hCad;
            var newYPer = wdUp / vCad;
            // The fraction scales the pixel width from the left edge: 0.5 across a window from 100
            // to 500 gives x = 300, and the int cast truncates.
            var newX = rc.Left + (int)( ( rc.Right - rc.Left ) * newXPer ); //屏幕坐标
            // Top is above Bottom on screen, so (Top - Bottom) is negative and larger fractions
            // move the pixel upward from the bottom edge.
            var newY = rc.Bottom + (int)( ( rc.Top - rc.Bottom ) * newYPer ); //屏幕坐标
            return new Point( newX, newY );
        }
    }
}
