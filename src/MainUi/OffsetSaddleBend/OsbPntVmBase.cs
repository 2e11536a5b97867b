/*
 * Base view model for offset, saddle and bend tools that place a change between two points picked
 * on one MEP curve. Each SingleLoop pass can first box-select a batch of curves (when IfBatch is
 * on). It then picks a main point on a curve and a slave point on that same curve, and commits
 * once both exist. In 3D views, or with snapping off, points are picked on the element. Otherwise
 * a temporary sketch plane is created in a transaction that is rolled back afterwards. Picker
 * results are turned into the Repick and LoopNext flags that drive the do-while loops, and the
 * AllowSnap, IfBatch and Height settings move between GuiConfig and the view model in Init and
 * Reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using Common.Collections;
using GalaSoft.MvvmLight.Messaging;
using RevitCommon;
using UiCommon;

namespace MainUi.OffsetSaddleBend
{
    /// <summary>
    /// Uses PICK_MAIN_PROMPT, PICK_SLAVE_PROMPT, MAIN_CATEGORY_TEXT, BatchElems, MainCategories,
    /// Repick and LoopNext as inherited members; a subclass only has to supply PICK_MULTI_PROMPT
    /// here.
    /// </summary>
    public abstract class OsbPntVmBase : OsbVmBase
    {
        /// <summary>
        /// Text shown for the distance between Point1 and Point2 in millimetres with no decimals,
        /// e.g. 2.5 ft becomes "762".
        /// </summary>
        private string _measureLength;
        /// <summary>
        /// When true, each loop pass asks for a box selection of curves before the main point, and
        /// the main pick is limited to those curves.
        /// </summary>
        private bool _ifBatch;
        private bool _isView3D;
        private bool _allowSnap;

        /// <summary>
        /// ctor
        /// </summary>
        protected OsbPntVmBase()
        {
            // Starts empty so the bound field shows nothing until a slave point has been picked.
            _measureLength = string.Empty;
        }

        /// <summary>
        /// 提示
        /// </summary>
        protected abstract string PICK_MULTI_PROMPT { get; }

        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Init()
        {
            base.Init();
            // Clears the curve and points left from an earlier run, so SingleLoop cannot reach
            // slave picking or commit with stale data.
            HitElem1 = null;
            Point1 = Point2 = null;
            // Read once here, so the snap or on-element choice follows the view that was active at
            // Init rather than later view switches.
            IsView3D = Workspace.UiDoc.ActiveGraphicalView is View3D;
            AllowSnap = Workspace.GuiConfig.AllowSnapPickPoint;
            IfBatch = Workspace.GuiConfig.OsbPntIfBatch;
            Height = Workspace.GuiConfig.OsbPntDefaultHeight;
        }

        /// <summary>
        /// 重置
        /// </summary>
        protected override void Reset()
        {
            base.Reset();
            // Mirrors Init: the choices the user made are written back so the next Init starts
            // with them.
            Workspace.GuiConfig.AllowSnapPickPoint = AllowSnap;
            Workspace.GuiConfig.OsbPntIfBatch = IfBatch;
            Workspace.GuiConfig.OsbPntDefaultHeight = Height;
        }

        /// <summary>
        /// The curve the main point was picked on; Point1 and Point2 are both projected onto its
        /// unbounded line.
        /// </summary>
        protected MEPCurve HitElem1 { get; set; }
        protected XYZ Point1 { get; set; }
        protected XYZ Point2 { get; set; }

        public string MeasureLength
        {
            get => _measureLength;
            set => Set(() => MeasureLength, ref _measureLength, value);
        }

        public bool IfBatch
        {
            get => _ifBatch;
            set
            {
                // The guard makes sure RaisePickMultiCmd runs only on a real change, so pressing G
                // while already in batch mode does nothing.
                if (_ifBatch == value) return;
                Set(() => IfBatch, ref _ifBatch, value);
                RaisePickMultiCmd.Execute(null);
            }
        }

        public bool IsView3D
        {
            get => _isView3D;
            set => Set(() => IsView3D, ref _isView3D, value);
        }

        public bool AllowSnap
        {
            get => _allowSnap;
            set
            {
                Set(() => AllowSnap, ref _allowSnap, value);
                // Restarts the pick in progress so the new snap mode takes effect, but only while
                // a main or slave pick is open and not during a commit.
                if ((IsPickingMain || IsPickingSlave) && !IsCommitting) PickingTracker.ContinuePicking();
            }
        }

        /// <summary>
        /// 加载
        /// </summary>
        protected override void Loaded()
        {
            base.Loaded();
            // Goes through the setter, so if the stored value differs from the current one
            // RaisePickMultiCmd is executed as well.
            IfBatch = Workspace.GuiConfig.OsbPntIfBatch;
        }

        /// <summary>
        /// 框选多段
        /// </summary>
        protected override void RaisePickMulti()
        {
            // Aborting makes the open picker return PickingAborted; PickMulti and the pick methods
            // that set LoopNext to true then let the loop go on.
            PickingTracker.AbortPicking();
        }

        /// <summary>
        /// 是否允许框选多段
        /// </summary>
        protected override bool CanPickMulti()
        {
            // Allowed only while the loop runs and one of the three picks is open.
            return IsLooping && (IsPickingMulti || IsPickingMain || IsPickingSlave);
        }

        /// <summary>
        /// 单次循环
        /// </summary>
        /// <param name="uiApp"></param>
        protected override void SingleLoop(UIApplication uiApp)
        {
            // Cleared on every pass; in non-batch mode the main pickers add the hit curve, which
            // is what makes the BatchElems.Any() check below pass.
            BatchElems.Clear();
            if (IfBatch) TryPickMulti(uiApp);
            // A cancelled or failed batch pick sets LoopNext to false and ends the pass before the
            // main pick.
            if (!LoopNext) return;
            TryPickMain(uiApp);
            // After a successful main pick BatchElems is never empty, because the hit curve is
            // either taken from it or added to it. IsValidObject guards against a curve deleted
            // meanwhile, e.g. by undo.
            if (BatchElems.Any() && HitElem1?.IsValidObject == true && Point1 != null)
            {
                TryPickSlave(uiApp);
                // Commit runs only when the slave pick also produced a point; a cancelled slave
                // pick leaves Point2 null.
                if (Point1 != null && Point2 != null) TryCommit(uiApp);
            }
        }

        protected override void PickMain(UIApplication uiApp)
        {
            var cmdAid = new CmdAid(uiApp);
            // Cleared before picking so that a cancelled pick leaves them null and SingleLoop
            // skips the slave pick.
            HitElem1 = null;
            Point1 = null;
            do
            {
                Repick = false;
                // In 3D views, or with snapping off, the point comes from a face reference on the
                // element; otherwise a ray hit against a view-plane sketch plane is used.
                if (IsView3D || !AllowSnap)
                {
                    PickMainPointOnElem(uiApp);
                }
                else if (!IsView3D && AllowSnap)
                {
                    // A sketch plane through the view origin, normal to the view direction, gives
                    // snapped picks a plane to lie on. The transaction exists only to hold it and
                    // is never committed.
                    using var trans = new Transaction(cmdAid.Doc, "临时工作平面");
                    try
                    {
                        trans.Start();
                        var plane = PlaneRevit.CreateByNormalAndOrigin(cmdAid.View.ViewDirection, cmdAid.View.Origin);
                        cmdAid.View.SketchPlane = SketchPlane.Create(cmdAid.Doc, plane);
                        PickMainSnap(uiApp);
                    }
                    finally
                    {
                        // Zoom corners are read before the rollback and reapplied after it, so the
                        // view keeps the framing the user had while picking.
                        var uiView = cmdAid.UiDoc.GetUiView(cmdAid.View);
                        var corners = uiView.GetZoomCorners();
                        trans.RollBack();
                        uiView.ZoomAndCenterRectangle(corners.First(), corners.Last());
                    }
                }
                else
                {
                    Repick = false;
                    LoopNext = false;
                    break;
                }
            } while (Repick);
        }

        protected override void PickSlave(UIApplication uiApp)
        {
            var cmdAid = new CmdAid(uiApp);
            // Only Point2 is reset: the slave pick needs HitElem1 and Point1 from the main pick to
            // limit and measure the new point.
            Point2 = null;
            do
            {
                Repick = false;
                if (IsView3D || !AllowSnap)
                {
                    PickSlavePointOnElem(uiApp);
                }
                else if (!IsView3D && AllowSnap)
                {
                    using var trans = new Transaction(cmdAid.Doc, "临时工作平面");
                    try
                    {
                        trans.Start();
                        var plane = PlaneRevit.CreateByNormalAndOrigin(cmdAid.View.ViewDirection, cmdAid.View.Origin);
                        cmdAid.View.SketchPlane = SketchPlane.Create(cmdAid.Doc, plane);
                        PickSlaveSnap(uiApp);
                    }
                    finally
                    {
                        var uiView = cmdAid.UiDoc.GetUiView(cmdAid.View);
                        var corners = uiView.GetZoomCorners();
                        trans.RollBack();
                        uiView.ZoomAndCenterRectangle(corners.First(), corners.Last());
                    }
                }
                else
                {
                    Repick = false;
                    LoopNext = false;
                    break;
                }
            } while (Repick);
        }

        protected override void PickMulti(UIApplication uiApp)
        {
            BatchElems.Clear();
            do
            {
                Repick = false;
                var predicate1 = new SelectionFilter();
                // Only unpinned elements in the chosen main categories can be box-selected.
                predicate1.Predicates.Add(ele => !ele.Pinned);
                predicate1.Predicates.Add(CategorySettingWindow.GetPredicate(MainCategories, false));
                var predicate = new MultiPicker(uiApp.ActiveUIDocument) {Filter = predicate1, Prompt = PICK_MULTI_PROMPT};
                switch (predicate.Execute())
                {
                    case PickerResult.Finished:
                    {
                        // An empty selection, or one holding any element that is not a regular MEP
                        // curve, is discarded and the box selection is asked for again.
                        if (predicate.PickedData.HostElements.Any() &&
                            predicate.PickedData.HostElements.All(ele => ele.IsRegularMep()))
                        {
                            BatchElems.AddRange(predicate.PickedData.HostElements.Cast<MEPCurve>());
                            Repick = false;
                        }
                        else
                        {
                            Repick = true;
                        }

                        break;
                    }
                    case PickerResult.Cancelled:
                    case PickerResult.Failed:
                    {
                        Repick = false;
                        LoopNext = false;
                        // Tells the view that picking was cancelled.
                        Messenger.Default.Send(MessageToken.CancelToView);
                        break;
                    }
                    case PickerResult.Continued:
                    {
                        Repick = true;
                        break;
                    }
                    case PickerResult.PickingAborted:
                    {
                        // Ends batch picking but keeps the loop going; if BatchElems is still
                        // empty, the main pick accepts any curve.
                        Repick = false;
                        LoopNext = true;
                        break;
                    }
                    case PickerResult.Undoing:
                    case PickerResult.Redoing:
                    {
                        // Undo or redo restarts the loop; Repick stays false from the top of the
                        // loop, so the do-while ends here.
                        BreakAndReloopAsync();
                        break;
                    }
                }
            } while (Repick);
        }

        /// <summary>
        /// 捡选
        /// </summary>
        protected virtual void PickMainSnap(UIApplication uiApp)
        {
            var predicate2 = new MepRayHitPicker(uiApp.ActiveUIDocument) {Prompt = PICK_MAIN_PROMPT};
            var activeGraphicalView = uiApp.ActiveUIDocument.ActiveGraphicalView;
            var viewDirection = activeGraphicalView.ViewDirection;
            // Snapshot of the batch ids; an empty list means no batch limit in the predicate
            // below.
            var list = BatchElems.Select(a => a.Id).ToList();
            predicate2.Predicates.Add(a => !a.Pinned);
            predicate2.Predicates.Add(CategorySettingWindow.GetPredicate(MainCategories, false));
            // Curves parallel to the view direction are rejected, since in this view they collapse
            // to a point and no distinct points along them can be picked.
            predicate2.Predicates.Add(a => !a.GetDirectionVector().IsParallelTo(viewDirection, Constants.AngleTolerance));
            predicate2.Predicates.Add(a => list.Count <= 0 || list.Contains(a.Id));
            switch (predicate2.Execute())
            {
                case PickerResult.Finished:
                {
                    if (predicate2.HitResults.Any() && predicate2.HitElements.All(ele => ele.IsRegularMep()))
                    {
                        // In batch mode the first hit whose curve is in BatchElems is taken and
                        // its hit point is used as is; a hit only on other curves asks again.
                        if (IfBatch)
                        {
                            var matchElem = new List<KeyValuePair<MEPCurve, IEnumerable<XYZ>>>();
                            foreach (var pinRes in predicate2.HitResults)
                            {
                                foreach (var item in BatchElems)
                                    if (pinRes.Key.Id == item.Id)
                                        matchElem.Add(pinRes);
                            }

                            if (matchElem.Any())
                            {
                                HitElem1 = matchElem.First().Key;
                                Point1 = matchElem.First().Value.First();
                                Repick = false;
                                return;
                            }

                            Repick = true;
                        }
                        else
                        {
                            HitElem1 = predicate2.HitResults.First().Key;
                            // Projecting onto the unbounded centre line puts Point1 on the curve
                            // axis, whichever surface the ray hit.
                            Point1 = predicate2.HitResults.First().Value.First().UnboundProject(HitElem1.GetLine());
                            // Added so that the BatchElems.Any() check in SingleLoop passes when
                            // batch mode is off.
                            BatchElems.Add(HitElem1);
                            Repick = false;
                            return;
                        }
                    }

                    // Reached when nothing was hit, a hit element was not a regular MEP curve, or
                    // no batch curve matched.
                    Repick = true;
                    return;
                }
                case PickerResult.Cancelled:
                case PickerResult.Failed:
                {
                    LoopNext = false;
                    Messenger.Default.Send(MessageToken.CancelToView);
                    return;
                }
                case PickerResult.Continued:
                {
                    Repick = true;
                    return;
                }
                case PickerResult.PickingAborted:
                {
                    LoopNext = true;
                    return;
                }
                case PickerResult.Undoing:
                case PickerResult.Redoing:
                {
                    BreakAndReloopAsync();
                    return;
                }
            }
        }

        protected virtual void PickMainPointOnElem(UIApplication uiApp)
        {
            Repick = false;
            var predicate1 = new PointOnElementPicker(uiApp.ActiveUIDocument) {AllowLink = false, Prompt = PICK_MAIN_PROMPT};
            // The type filter here comes from MepCategories, while the snap picker filters by
            // MainCategories.
            var types = MepCategories.ToTypes();
            var list = BatchElems.Select(a => a.Id).ToList();
            var activeGraphicalView = uiApp.ActiveUIDocument.ActiveGraphicalView;
            var viewDirection = activeGraphicalView.ViewDirection;
            // Accepts unpinned curves of the allowed types that are in the batch (when there is
            // one) and not parallel to the view direction.
            bool Predicate(Element a)
            {
                if (a.Pinned || !types.Contains(a.GetType())) return false;
                if (list.Count > 0 && !list.Contains(a.Id)) return false;
                return !(a as MEPCurve).GetDirectionVector().IsParallelTo(viewDirection, Constants.AngleTolerance);
            }

            predicate1.ElemPredicates.Add(Predicate);
            switch (predicate1.Execute())
            {
                case PickerResult.Finished:
                {
                    if (predicate1.PickedData.HostElemWraps.Count > 0)
                    {
                        // Point1 is the picked face point projected onto the curve's unbounded
                        // line.
                        HitElem1 = (MEPCurve) predicate1.PickedData.HostElements.First();
                        Point1 = predicate1.PickedData.References.First().GlobalPoint.UnboundProject(HitElem1.GetLine());
                        Repick = false;
                        // Added only when not already in the batch, so BatchElems gets no
                        // duplicate.
                        if (!list.Contains(HitElem1.Id)) BatchElems.Add(HitElem1);
                    }
                    else
                    {
                        Repick = true;
                    }

                    break;
                }
                case PickerResult.Cancelled:
                case PickerResult.Failed:
                {
                    LoopNext = false;
                    Messenger.Default.Send(MessageToken.CancelToView);
                    return;
                }
                case PickerResult.Continued:
                {
                    Repick = true;
                    return;
                }
                case PickerResult.PickingAborted:
                {
                    // Unlike the other pickers, an abort here leaves LoopNext as it was.
                    Repick = false;
                    break;
                }
                case PickerResult.Undoing:
                case PickerResult.Redoing:
                {
                    BreakAndReloopAsync();
                    break;
                }
            }
        }

        protected virtual void PickSlaveSnap(UIApplication uiApp)
        {
            var predicate1 = new MepRayHitPicker(uiApp.ActiveUIDocument) {Prompt = PICK_SLAVE_PROMPT};
            // Only the curve from the main pick can be hit, so both points lie on one curve.
            bool Predicate(MEPCurve a)
            {
                return a.Id == HitElem1.Id;
            }

            predicate1.Predicates.Add(Predicate);
            switch (predicate1.Execute())
            {
                case PickerResult.Finished:
                {
                    if (predicate1.HitResults.Any())
                    {
                        if (predicate1.HitElements.All(ele => ele.IsRegularMep()))
                        {
                            var key = predicate1.HitResults.First().Key;
                            var global = predicate1.HitResults.First().Value.First();
                            // Checked again after the pick because only the first hit result is
                            // used.
                            if (key.Id != HitElem1.Id)
                            {
                                Repick = true;
                                return;
                            }

                            using var line = HitElem1.GetLine();
                            // num is the distance from Point1 to the hit point along the curve
                            // direction. Picks closer than ShortCurveTolerance are refused, so the
                            // two points cannot coincide.
                            var num = Point1.DistanceOnVector(global, line.Direction);
                            if (!num.GreaterThan(Constants.ShortCurveTolerance, Constants.Epsilon))
                            {
                                Repick = true;
                                // Repick is true, so after the finally block rolls back the plane,
                                // the PickSlave loop asks again.
                                break;
                            }

                            Point2 = global.UnboundProject(line);
                            // Feet to millimetres with no decimals, e.g. num 2.5 ft gives "762".
                            MeasureLength = num.UnitFtToMm().ToString("f0");
                            Repick = false;
                            break;
                        }
                    }

                    // Finished without a hit, or with a hit element that is not a regular MEP
                    // curve, asks again.
                    Repick = true;
                    return;
                }
                case PickerResult.Cancelled:
                case PickerResult.Failed:
                {
                    Repick = false;
                    LoopNext = false;
                    Messenger.Default.Send(MessageToken.CancelToView);
                    return;
                }
                case PickerResult.Continued:
                {
                    Repick = true;
                    return;
                }
                case PickerResult.PickingAborted:
                {
                    Repick = false;
                    LoopNext = true;
                    return;
                }
                case PickerResult.Undoing:
                case PickerResult.Redoing:
                {
                    BreakAndReloopAsync();
                    break;
                }
            }
        }

        protected virtual void PickSlavePointOnElem(UIApplication uiApp)
        {
            var predicate1 = new PointOnElementPicker(uiApp.ActiveUIDocument) {Prompt = PICK_SLAVE_PROMPT};
            bool Predicate(Element a)
            {
                return a.Id == HitElem1.Id;
            }

            bool Predicate2(RefWrap a)
            {
                // Points too close to Point1 along the curve are rejected while picking, so the
                // Finished case needs no length check.
                return a.GlobalPoint.DistanceOnVector(Point1, HitElem1.GetDirectionVector()).GreaterThan(Constants.ShortCurveTolerance, Constants.Epsilon);
            }

            predicate1.ElemPredicates.Add(Predicate);
            predicate1.RefWrapPredicates.Add(Predicate2);
            switch (predicate1.Execute())
            {
                case PickerResult.Finished:
                {
                    // Exactly one reference is required; zero or several make the user pick again.
                    if (predicate1.PickedData.References.Count == 1)
                    {
                        Point2 = predicate1.PickedData.References[0].GlobalPoint.UnboundProject(HitElem1.GetLine());
                        // Both points are on the same projected line, so the straight distance
                        // equals the length along the curve.
                        MeasureLength = Point1.DistanceTo(Point2).UnitFtToMm().ToString("f0");
                    }
                    else
                    {
                        Repick = true;
                    }

                    break;
                }
                case PickerResult.Cancelled:
                case PickerResult.Failed:
                {
                    LoopNext = false;
                    Messenger.Default.Send(MessageToken.CancelToView);
                    return;
                }
                case PickerResult.Continued:
                {
                    Repick = true;
                    return;
                }
                case PickerResult.PickingAborted:
                {
                    Repick = false;
                    LoopNext = true;
                    return;
                }
                case PickerResult.Undoing:
                case PickerResult.Redoing:
                {
                    BreakAndReloopAsync();
                    return;
                }
            }
        }

        /// <summary>
        /// 设置类型
        /// </summary>
        protected override void CategorySetting()
        {
            var window = new CategorySettingWindow
            {
                MainCategoryText = MAIN_CATEGORY_TEXT,
                DisplayObst = false
            };
            // The dialog opens prefilled with the current categories; they are replaced only when
            // the dialog returns true.
            window.SelectedMain.Clear();
            window.SelectedMain.AddRange(MainCategories);
            window.ShowDialog();
            if (window.DialogResult != true) return;
            MainCategories.Clear();
            MainCategories.AddRange(window.SelectedMain);
            // Restarts the open pick so the new category filter applies to it at once.
            PickingTracker.ContinuePicking();
        }

        /// <summary>
        /// 键盘事件处理
        /// </summary>
        /// <param name="e"></param>
        protected override void HandleKeyUp(System.Windows.Forms.KeyEventArgs e)
        {
            base.HandleKeyUp(e);
            switch (e.KeyData)
            {
                // F turns batch mode off and G turns it on; through the setter, a key matching the
                // current mode does nothing.
                case System.Windows.Forms.Keys.F:
                    IfBatch = false;
                    break;
                case System.Windows.Forms.Keys.G:
                    IfBatch = true;
                    break;
            }
        }
    }
}
