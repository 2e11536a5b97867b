/*
 * Keeps a chosen set of open Revit views zoomed in step with one another. Execute fills a checkbox
 * tree with the open views of allowed types and shows a dialog. If at least two views are
 * confirmed, Activate subscribes Idling, DocumentChanged and DocumentClosing handlers that share
 * the static state below: tracked zoom corners, a driving view id, a queue of follow views and
 * cached visible points. Each Idling call detects a user zoom by comparing stored corners with
 * current ones, makes that view the driver and moves one queued follow view. Deactivate
 * unsubscribes the handlers and resets this state.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Common;
using Common.Collections;
using Microsoft.CSharp.RuntimeBinder;
using MainUi.GuiCommon;
using MainUi.ViewModel;
using RevitCommon;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using static System.FormattableString;
using Autodesk.Revit.Attributes;
using System.Windows;
using UiCommon;
using Wintellect.PowerCollections;

namespace MainUi.RelateViews {
    ///<summary>联动视图</summary>
    [Transaction(TransactionMode.Manual)]
    public sealed class RelateViewsCmd : UniqueCommand {
        /// <summary>
        /// Execute creates a new dialog only when this is null or no longer loaded, so a loaded
        /// window blocks a second dialog.
        /// </summary>
        internal static RelateViewsWindow WindowEntry {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        /// <summary>
        /// RelateViews.Activated;RelateViews.Activate,RelateViews.Deactivate
        ///</summary>
        internal static bool Activated {
            // Activate sets this to true, and Deactivate and a failed Execute set it to false;
            // IsCommandAvailable disables the command while it is true.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// RelateViews.StaticUiDoc;RelateViews_Idling
        ///</summary>
        internal static UIDocument StaticUiDoc {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// 当前联动视图列表中的驱动视图
        /// <para>RelateViews.DrivingViewId;RelateViews_Idling</para>
        ///</summary>
        internal static ElementId DrivingViewId {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        /// <summary>
        /// 当视图联动功能启动之后,第一次执行驱动视口的可见图元集合：
        /// 之后的过程中不再重新更新,防止随动视口在重定向位置点的过程中再次计算可见图元集合
        /// 从而造成循环添加随动视图到随动队列的情形发生。
        /// <para>RelateViews.DrivingViewPoints;RelateViews_Idling</para>
        ///</summary>
        internal static HashSet<XYZ> DrivingViewPoints {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// 随动视图集合
        /// <para>null或者空集合表示没有要准备跟随驱动视图的随动视图</para>
        /// <para>RelateViews.ViewsToFollow;RelateViews_Idling</para>
        ///</summary>
        internal static Queue<KeyValuePair<ElementId, View>> ViewsToFollow {
            // The same queue instance is only cleared and refilled. Each entry keeps the View
            // together with its id, so a deleted view can be detected through IsValidObject while
            // the id still lets the entry be dropped from UiViewCorners.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
        } = new Queue<KeyValuePair<ElementId, View>>();

        /// <summary>
        /// ViewCorners是每次都会计算的，但是UiViewCorners是用户在修改视图范围时主动更改的
        /// <para>当UiViewCorners非空时, 表示已经有联动视图</para>
        /// <para>当UiViewCorners中的键值对包含id到角点信息时, 表示增加或者删除一个联动视口</para>
        /// <para>RelateViews.UiViewCorners;RelateViews_Idling</para>
        ///</summary>
        internal static Dictionary<ElementId, IList<XYZ>> UiViewCorners {
            // After each Idling pass this holds the corners as last seen by the handler, plus the
            // new corners of any follow view the handler just zoomed. Because of that, the
            // handler's own zooms are not mistaken for user changes on the next pass.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        } = new Dictionary<ElementId, IList<XYZ>>();

        /// <summary>
        /// 是否需要校正三维观察方向
        /// </summary>
        internal static bool IfRectify3dOrient {
            // Activate copies this from the view model; Idling reads it to decide whether follow
            // 3D views are turned to the driver's forward direction.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool CanExecute(ref string msg) {
            // The command needs at least one open document and no transaction already running on
            // the active document.
            if (Aid.App.Documents.IsEmpty) {
                msg = "没有任何打开的文档";
                return false;
            }
            if (Aid.Doc.IsModifiable) {
                msg = "已经有一个开启的事务，不能启动该命令。";
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Result Execute(ExternalCommandData cmd, ref string msg, ElementSet es) {
            try {
                RelateViewsViewModel vm = Singleton<ViewModelLocator>.Instance.RelateViews ?? throw new ArgumentNullException();
                // The root is rebuilt on every run, so the tree lists only the views that are open
                // now.
                vm.TreeRootNode = new TreeRootElement("树状控件根节点");
                vm.TreeRootNode.Children.Clear();
                vm.TreeRootNode.Children.Add(new CheckAllNode { IsInitiallySelected = false });
                CheckAllNode checkAllNode = (CheckAllNode)vm.TreeRootNode.Children.First();
                IList<UIView> openUiViews = Aid.UiDoc.GetOpenUIViews();
                List<View> openViews = openUiViews.Select(uv => Aid.Doc.GetElement(uv.ViewId) as View).ToList();
                foreach (View view in openViews) {
                    ViewType viewType = view.ViewType;
                    // Views whose type is not in ALLOWED_VIEW_TYPES get no node and cannot be
                    // linked.
                    if (!ViewTypeNode.ALLOWED_VIEW_TYPES.Contains(viewType)) {
                        continue;
                    }
                    List<ViewTypeNode> typeNodes = checkAllNode.Children
                        .Where(n => n is ViewTypeNode)
                        .Select(n => n as ViewTypeNode)
                        .ToList();
                    // The first allowed view creates the first type node. Each later view joins
                    // the node of its type or starts a new one, so two floor plans and one 3D view
                    // give two type nodes with two and one children.
                    if (typeNodes.Count <= 0) {
                        ViewTypeNode typeNode = new ViewTypeNode(viewType) { IsInitiallySelected = false };
                        ViewNode viewNode = new ViewNode(view) { IsInitiallySelected = false };
                        typeNode.Add(viewNode);
                        checkAllNode.Add(typeNode);
                    } else if (typeNodes.All(n => n != null)) {
                        List<ViewType> existingTypes = typeNodes.Select(n => n.ViewType).ToList();
                        if (existingTypes.Contains(viewType)) {
                            ViewTypeNode typeNode = typeNodes.First(n => n.ViewType == viewType);
                            ViewNode viewNode = new ViewNode(view) { IsInitiallySelected = false };
                            typeNode.Add(viewNode);
                        } else {
                            ViewTypeNode typeNode = new ViewTypeNode(viewType) { IsInitiallySelected = false };
                            ViewNode viewNode = new ViewNode(view) { IsInitiallySelected = false };
                            typeNode.Add(viewNode);
                            checkAllNode.Add(typeNode);
                        }
                    } else {
                        throw new Exception("视图类型节点集合中包含的元素的类型不正确。");
                    }
                }
                // When a loaded window already exists, nothing is shown and the command still
                // returns Succeeded.
                if (WindowEntry == null || !WindowEntry.IsLoaded) {
                    WindowEntry = MvvmLightUtil.NewWpfElementEntry<RelateViewsWindow>();
                    WindowEntry.CommandType = GetType();
                    WindowEntry.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    // ShowDialog blocks until the window closes; only an explicit true result
                    // counts as confirmation.
                    bool confirmed = WindowEntry.ShowDialog() == true;
                    // Linking needs at least two checked views. Otherwise Deactivate runs, which
                    // also stops any linking that is already active.
                    if (confirmed && vm.CheckedViewIds != null && vm.CheckedViewIds.Count >= 2) {
                        Activate(cmd.Application);
                    } else {
                        Deactivate(cmd.Application);
                    }
                }
                return Result.Succeeded;
            } catch (Exception ex) {
                // Clearing Activated and StaticUiDoc lets IsCommandAvailable enable the command
                // again after a failure.
                msg = "发生异常： " + ex.Message;
                Activated = false;
                StaticUiDoc = null;
                Logger.Error(ex, "RelateViewsCmd 发生异常");
                return Result.Failed;
            }
        }

        /// <summary>
        /// Revit启动程序后跳出的初始界面中,无论是新建项目还是打开了一个已知项目时,功能区按钮以及快捷命令可用
        /// 但图元菜单中的选项卡菜单不可用,此时命令禁用
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool IsCommandAvailable(UIApplication app, CategorySet selectedCategories) {
            // The command stays disabled while linking is active and when no document is open.
            return !Activated && !app.Application.Documents.IsEmpty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        internal static void Activate(UIApplication uiApp) {
            // Removing each handler before adding it keeps a single subscription even when
            // Activate is called repeatedly.
            uiApp.Idling -= RelateViews_Idling;
            uiApp.Idling += RelateViews_Idling;
            uiApp.Application.DocumentChanged -= DocumentChanged;
            uiApp.Application.DocumentChanged += DocumentChanged;
            uiApp.Application.DocumentClosing -= DocumentClosing;
            uiApp.Application.DocumentClosing += DocumentClosing;
            Activated = true;
            DrivingViewId = null;
            // The handlers match documents against this UI document by PathName, so linking is
            // bound to the document active at activation.
            StaticUiDoc = uiApp.ActiveUIDocument;
            UiViewCorners.Clear();
            // Corners are recorded only for checked ids that are valid views and are open now. A
            // duplicate id would make the dictionary add fail, so it is rejected with an explicit
            // exception.
            foreach (UIView uiView in GetOpenUiViewsByViewIds(StaticUiDoc, Singleton<ViewModelLocator>.Instance.RelateViews.CheckedViewIds)) {
                if (UiViewCorners.ContainsKey(uiView.ViewId)) {
                    throw new InvalidOperationException("视口追踪字典已经包含相同的ID");
                }
                UiViewCorners.Add(uiView.ViewId, uiView.GetZoomCorners());
            }
            RelateViewsViewModel vm = Singleton<ViewModelLocator>.Instance.RelateViews ?? throw new ArgumentNullException("RelateViewsVm");
            // The first checked 3D view is preferred as the driver, otherwise the first checked
            // id. For example, checked [plan, section, 3D] makes the 3D view drive.
            DrivingViewId = vm.CheckedViewIds.FirstOrDefault(id => StaticUiDoc.Document.GetElement(id) is View3D)
                ?? Singleton<ViewModelLocator>.Instance.RelateViews.CheckedViewIds.FirstOrDefault();
            // Null means the visible points are computed lazily, the first time a follow view is
            // not parallel to the driver.
            DrivingViewPoints = null;
            if (DrivingViewId != null) {
                // Every tracked view except the driver is queued, so three tracked views give two
                // queued follow views.
                ViewsToFollow.Clear();
                foreach (KeyValuePair<ElementId, IList<XYZ>> pair in UiViewCorners) {
                    if (DrivingViewId != pair.Key) {
                        ViewsToFollow.Enqueue(new KeyValuePair<ElementId, View>(pair.Key, (View)StaticUiDoc.Document.GetElement(pair.Key)));
                    }
                }
            }
            IfRectify3dOrient = Singleton<ViewModelLocator>.Instance.RelateViews.IfRectify3dOrient;
            Logger.Trace("视图联动激活");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        internal static void Deactivate(UIApplication uiApp) {
            uiApp.Idling -= RelateViews_Idling;
            uiApp.Application.DocumentChanged -= DocumentChanged;
            uiApp.Application.DocumentClosing -= DocumentClosing;
            Activated = false;
            DrivingViewId = null;
            DrivingViewPoints = null;
            StaticUiDoc = null;
            UiViewCorners.Clear();
            Logger.Trace("视图联动关闭");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DocumentClosing(object a, DocumentClosingEventArgs b) {
            // Nothing is tracked when StaticUiDoc is null or no longer valid; otherwise closing
            // the tracked document, matched by PathName, ends linking.
            if (StaticUiDoc == null || !StaticUiDoc.IsValidObject) {
                return;
            }
            if (b.Document.PathName.OrdinalEquals(StaticUiDoc.Document.PathName, false)) {
                Deactivate(StaticUiDoc.Application);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DocumentChanged(object a, DocumentChangedEventArgs b) {
            // The sender is expected to be the Revit Application; other senders, invalid
            // applications or inactive linking are ignored.
            Autodesk.Revit.ApplicationServices.Application app = a as Autodesk.Revit.ApplicationServices.Application;
            if (app == null || !app.IsValidObject || StaticUiDoc == null) {
                return;
            }
            if (b.GetDocument().PathName.OrdinalEquals(StaticUiDoc.Document.PathName, false)) {
                ICollection<ElementId> deletedIds = b.GetDeletedElementIds();
                // Intersect is deferred and reads UiViewCorners.Keys, so it is turned into a list
                // before keys are removed from that dictionary.
                IEnumerable<ElementId> deletedTrackedIds = deletedIds.Intersect(UiViewCorners.Keys);
                if (deletedTrackedIds.Any()) {
                    foreach (ElementId id in deletedTrackedIds.ToList()) {
                        UiViewCorners.Remove(id);
                    }
                    // Losing the driver clears it and its cached points, so the next Idling call
                    // finds no driver and exits early.
                    if (DrivingViewId != null && DrivingViewId != ElementId.InvalidElementId && deletedIds.Contains(DrivingViewId)) {
                        DrivingViewId = null;
                        DrivingViewPoints = null;
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RelateViews_Idling(object sender, IdlingEventArgs e) {
            try {
                // One snapshot of the open UI views serves every lookup in this call, so all steps
                // see the same set of windows.
                IList<UIView> idlingTimeSnapshot = StaticUiDoc.GetOpenUIViews();
                RemoveDeletedViewsFromViewCorners(idlingTimeSnapshot);
                // Linking needs at least two tracked views that are still open; with fewer it
                // stops itself.
                if (UiViewCorners.Count < 2) {
                    Deactivate(sender as UIApplication);
                    return;
                }
                Dictionary<ElementId, IList<XYZ>> idlingTimeViewCorners = GetIdlingTimeViewCorners(idlingTimeSnapshot);
                // A tracked view whose corners moved since the last pass is treated as a user
                // change and becomes the new driver. The round then restarts: cached points are
                // dropped and every other tracked view is queued again, even if the previous round
                // was unfinished.
                ElementId changedViewId = FindDrivingViewByEventTimeAndIdlingTime(UiViewCorners, idlingTimeViewCorners);
                if (changedViewId != null) {
                    DrivingViewId = changedViewId;
                    DrivingViewPoints = null;
                    ViewsToFollow.Clear();
                    foreach (KeyValuePair<ElementId, IList<XYZ>> pair in UiViewCorners) {
                        if (pair.Key != DrivingViewId) {
                            View view = (View)StaticUiDoc.Document.GetElement(pair.Key);
                            ViewsToFollow.Enqueue(new KeyValuePair<ElementId, View>(view.Id, view));
                        }
                    }
                    Logger.Trace("单轮联动尚未完全结束，但是中途发生用户手动更改联动视图的视口，刷新驱动视图，重新开始新一轮联动");
                }
                // Current corners replace the stored ones, so the next pass compares against the
                // state seen now.
                UiViewCorners.Clear();
                UiViewCorners.AddRange(idlingTimeViewCorners);
                if (DrivingViewId == null || DrivingViewId == ElementId.InvalidElementId) {
                    Logger.Trace("没有驱动视图，退出闲时事件");
                    return;
                }
                Logger.Trace("存在驱动视图");
                // Only one follow view is moved per Idling call. The queue carries the round
                // across calls.
                if (ViewsToFollow.Any()) {
                    Logger.Trace("单轮联动视图集合非空，开始尝试从随动队列中弹出一个随动视图");
                    UIView drivingUiView = idlingTimeSnapshot.First(uv => uv.ViewId == DrivingViewId);
                    View drivingView = (View)StaticUiDoc.Document.GetElement(DrivingViewId);
                    KeyValuePair<ElementId, View> next = ViewsToFollow.Dequeue();
                    ElementId followViewId = next.Key;
                    View followView = next.Value;
                    // A follow view that is no longer valid is dropped from tracking instead of
                    // being zoomed.
                    if (followView != null && followView.IsValidObject) {
                        Logger.Trace("从随动视图集合中弹出一个有效的视图，开始执行单次联动");
                        UIView followUiView = idlingTimeSnapshot.First(uv => uv.ViewId == followViewId);
                        // Orientation is aligned only when the option is on, both views are
                        // non-perspective 3D views, their forward directions differ beyond
                        // tolerance and the follow view is not locked.
                        if (IfRectify3dOrient && drivingView is View3D && followView is View3D) {
                            View3D driving3d = drivingView as View3D;
                            View3D follow3d = followView as View3D;
                            if (!driving3d.IsPerspective && !follow3d.IsPerspective) {
                                XYZ drivingForward = driving3d.GetOrientation().ForwardDirection;
                                XYZ followForward = follow3d.GetOrientation().ForwardDirection;
                                if (!drivingForward.IsSameDirectionAs(followForward, Constants.AngleTolerance) && !follow3d.IsLocked) {
                                    follow3d.OrientTo(drivingForward);
                                }
                            }
                        }
                        // One of three strategies is used. A perspective driver projects its view
                        // cone onto a plane; parallel view directions copy the driver's rectangle;
                        // any other pair fits the follow view to the driver's visible element
                        // points.
                        if (drivingView is View3D && (drivingView as View3D).IsPerspective) {
                            RelateViewsUtils.ZoomToFit(followUiView, followView, GetPerspectiveCorners(drivingView as View3D, followView));
                        } else if (drivingView.ViewDirection.IsParallelTo(followView.ViewDirection, Constants.AngleTolerance)) {
                            Logger.Trace("视口观察方向平行，采用角点算法");
                            // The driver's square corners are turned about their midpoint by the
                            // angle between the two up directions, measured around Z. So a follow
                            // view whose up direction is a quarter turn away gets the same
                            // rectangle, turned a quarter turn about the same centre.
                            double angle = drivingView.UpDirection.AngleOnPlaneTo2(followView.UpDirection, XYZ.BasisZ);
                            Pair<XYZ, XYZ> corners = RelateViewsUtils.SquareCorners(drivingUiView, drivingView);
                            XYZ center = (corners.First + corners.Second) / 2d;
                            Transform rotation = Transform.CreateRotationAtPoint(XYZ.BasisZ, angle, center);
                            XYZ corner1 = rotation.OfPoint(corners.First);
                            XYZ corner2 = rotation.OfPoint(corners.Second);
                            // Two corners closer than 0.001 describe no usable rectangle, so that
                            // zoom is skipped.
                            if (!corner1.IsAlmostEqualTo(corner2, 0.001)) {
                                followUiView.ZoomAndCenterRectangle(corner1, corner2);
                            }
                        } else {
                            Logger.Trace("视口观察方向不平行，采用视口内可见实体图元位置点算法");
                            // Points are computed once per round and reused for every non-parallel
                            // follow view.
                            if (DrivingViewPoints == null) {
                                DrivingViewPoints = RelateViewsUtils.GetVisiblePoints(drivingUiView, drivingView);
                            }
                            if (DrivingViewPoints.Count > 0) {
                                XYZ rightDir = followView.RightDirection;
                                XYZ upDir = followView.UpDirection;
                                // The extreme points along the follow view's right and up
                                // directions give at most four border points; the HashSet removes
                                // repeats before the view is fitted to them.
                                IList<XYZ> horizontalBorder = GetDrivingViewBoarderPoints(DrivingViewPoints, rightDir);
                                IList<XYZ> verticalBorder = GetDrivingViewBoarderPoints(DrivingViewPoints, upDir);
                                HashSet<XYZ> borderPoints = new HashSet<XYZ>(horizontalBorder);
                                borderPoints.AddRange(verticalBorder);
                                RelateViewsUtils.ZoomToFit(followUiView, followView, borderPoints);
                            } else {
                                Logger.Trace("驱动视口内没有可见实体位置点");
                            }
                        }
                        // Storing the follow view's new corners keeps the next pass from reading
                        // this zoom as a user change.
                        UiViewCorners[followUiView.ViewId] = followUiView.GetZoomCorners();
                    } else {
                        Logger.Trace("从随动视图队列中弹出的视图是无效的图元，视图可能已经被删除，将被移出联动视图追踪集合");
                        if (UiViewCorners.ContainsKey(followViewId)) {
                            UiViewCorners.Remove(followViewId);
                        }
                    }
                } else {
                    // An empty queue ends the round. The driver and cached points are cleared
                    // until the next user change.
                    Logger.Trace("随动视图集合为空，或者不存在驱动视图，结束单轮联动");
                    DrivingViewId = null;
                    DrivingViewPoints = null;
                    ViewsToFollow.Clear();
                }
                // While follow views remain, Revit is asked to raise Idling again without delay,
                // so the rest of the round follows quickly.
                if (ViewsToFollow.Any()) {
                    e.SetRaiseWithoutDelay();
                }
            } catch (Exception ex) {
                // Any failure in a pass is reported and linking is stopped, which unsubscribes
                // this handler.
                DiagnosticUtils.Diagnostic(ex, null);
                Deactivate(sender as UIApplication);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RemoveDeletedViewsFromViewCorners(IList<UIView> idlingTimeSnapshot) {
            try {
                // Each tracked id must still appear among the open UI views. When fewer match, the
                // others are removed, and a vanished driver ends the current round.
                IEnumerable<ElementId> stillOpenIds = idlingTimeSnapshot.Select(uv => uv.ViewId).Intersect(UiViewCorners.Keys);
                if (stillOpenIds.Count() < UiViewCorners.Count) {
                    foreach (ElementId id in UiViewCorners.Keys.Except(stillOpenIds).ToList()) {
                        UiViewCorners.Remove(id);
                    }
                    if (DrivingViewId != null && !UiViewCorners.ContainsKey(DrivingViewId)) {
                        DrivingViewId = null;
                        DrivingViewPoints = null;
                        ViewsToFollow.Clear();
                    }
                }
            } catch (Exception ex) {
                DiagnosticUtils.Diagnostic(ex, null);
                // The exception is rethrown so the Idling handler's catch deactivates linking.
                throw;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Dictionary<ElementId, IList<XYZ>> GetIdlingTimeViewCorners(IList<UIView> idlingTimeSnapshot) {
            // Only views that are both tracked and open are included. After
            // RemoveDeletedViewsFromViewCorners, the keys here match UiViewCorners.
            Dictionary<ElementId, IList<XYZ>> result = new Dictionary<ElementId, IList<XYZ>>();
            foreach (UIView uiView in idlingTimeSnapshot) {
                if (UiViewCorners.ContainsKey(uiView.ViewId)) {
                    result.Add(uiView.ViewId, uiView.GetZoomCorners());
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ElementId FindDrivingViewByEventTimeAndIdlingTime(Dictionary<ElementId, IList<XYZ>> eventTimeViewCorners, Dictionary<ElementId, IList<XYZ>> idlingTimeViewCorners) {
            foreach (ElementId id in eventTimeViewCorners.Keys) {
                IList<XYZ> eventTimeCorners = eventTimeViewCorners[id];
                IList<XYZ> idlingTimeCorners = idlingTimeViewCorners[id];
                if (!eventTimeCorners.First().IsAlmostEqualTo(idlingTimeCorners.First(), 0.001)
                    || !eventTimeCorners.Last().IsAlmostEqualTo(idlingTimeCorners.Last(), 0.001)) {
                    return id;
                }
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IList<XYZ> GetDrivingViewBoarderPoints(HashSet<XYZ> points, XYZ dir) {
            points.AssertNotNull("points");
            dir.AssertNotZeroVector("dir");
            List<XYZ> result = new List<XYZ>();
            if (points != null) {
                if (points.Count == 1) {
                    result.Add(points.First());
                } else {
                    XYZ minPoint = null;
                    XYZ maxPoint = null;
                    foreach (XYZ point in points) {
                        if (minPoint == null && maxPoint == null) {
                            minPoint = point;
                            maxPoint = point;
                        } else {
                            XYZ toMin = (point - minPoint).Normalize();
                            // A point equal to the current minimum gives a zero vector and is
                            // skipped, so the maximum check is skipped for it too.
                            if (!toMin.IsZeroLength()) {
                                double minAngle = toMin.AngleTo(dir);
                                if (minAngle.GreaterThan(Math.PI / 2, Constants.Epsilon)) {
                                    minPoint = point;
                                }
                                XYZ toMax = (point - maxPoint).Normalize();
                                if (!toMax.IsZeroLength()) {
                                    double maxAngle = toMax.AngleTo(dir);
                                    if (maxAngle.LessThan(Math.PI / 2, Constants.Epsilon)) {
                                        maxPoint = point;
                                    }
                                }
                            }
                        }
                    }
                    result.Add(minPoint);
                    result.Add(maxPoint);
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsPlanView(View v) {
            // Returns false for a null or invalid view; otherwise true when the view direction is
            // parallel to global Z within angle tolerance.
            if (v == null || !v.IsValidObject) {
                return false;
            }
            return v.ViewDirection.IsParallelTo(XYZ.BasisZ, Constants.AngleTolerance);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IEnumerable<UIView> GetOpenUiViewsByViewIds(UIDocument uiDoc, IEnumerable<ElementId> viewIds) {
            List<UIView> result = new List<UIView>();
            List<UIView> openUiViews = uiDoc.GetOpenUIViews().ToList();
            foreach (ElementId viewId in viewIds) {
                View view = uiDoc.Document.GetElement(viewId) as View;
                if (view != null && view.IsValidObject) {
                    UIView uiView = openUiViews.FirstOrDefault(uv => uv.ViewId == viewId);
                    if (uiView != null && uiView.IsValidObject) {
                        result.Add(uiView);
                    }
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IList<XYZ> GetPerspectiveCorners(View3D driving, View follow) {
            if (!driving.IsPerspective) {
                throw new InvalidOperationException("传入的三维视图不是透视的");
            }
            ViewOrientation3D orientation = driving.GetOrientation();
            XYZ eye = orientation.EyePosition;
            XYZ forward = orientation.ForwardDirection;
            XYZ up = driving.UpDirection;
            XYZ right = driving.RightDirection;
            double halfAngle = Math.PI / 6;
            XYZ topDir = forward.RotateTo(up, halfAngle);
            XYZ bottomDir = forward.RotateTo(-up, halfAngle);
            XYZ leftDir = forward.RotateTo(-right, halfAngle);
            XYZ rightDir = forward.RotateTo(right, halfAngle);
            Plane plane = null;
            if (follow is View3D) {
                if (forward.IsParallelTo(follow.ViewDirection, Constants.AngleTolerance)) {
                    plane = PlaneRevit.CreateByNormalAndOrigin(follow.ViewDirection, XYZ.Zero);
                } else {
                    View3D follow3d = follow as View3D;
                    Line drivingLine = Line.CreateUnbound(eye, forward);
                    Line followLine = Line.CreateUnbound(follow3d.GetOrientation().EyePosition, follow3d.ViewDirection);
                    XYZ origin = drivingLine.GetOverlappedPoints(followLine, Constants.AngleTolerance).First;
                    plane = PlaneRevit.CreateByNormalAndOrigin(follow.ViewDirection, origin);
                }
            } else {
                plane = PlaneRevit.CreateByNormalAndOrigin(follow.ViewDirection, follow.Origin);
            }
            return new List<XYZ> {
                PlaneExtensions.Intersect(plane, Line.CreateUnbound(eye, topDir), Constants.AngleTolerance),
                PlaneExtensions.Intersect(plane, Line.CreateUnbound(eye, bottomDir), Constants.AngleTolerance),
                PlaneExtensions.Intersect(plane, Line.CreateUnbound(eye, leftDir), Constants.AngleTolerance),
                PlaneExtensions.Intersect(plane, Line.CreateUnbound(eye, rightDir), Constants.AngleTolerance)
            };
        }
    }
}
