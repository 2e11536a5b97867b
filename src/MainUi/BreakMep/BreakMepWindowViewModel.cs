/*
 * Drives an interactive Revit command that splits a pipe-like MEP curve, either at one point with
 * an optional gap or at two points with the span between them deleted. Each round of SingleLoop
 * picks a first point on an unpinned curve of the selected categories, then a second point on the
 * same curve for two-point breaks, and then commits. The picked curve and points live in HitElem,
 * FirstPoint and SecondPoint, which Reset clears and Commit reads. Picking uses a point-on-element
 * picker in 3D views or when snapping is off, and otherwise a ray-hit picker on a temporary sketch
 * plane. Key presses switch the break type and the gap alignment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using Common.Collections;
using GalaSoft.MvvmLight.Messaging;
using MepConnection;
using RevitCommon;
using UiCommon;
using Line = Autodesk.Revit.DB.Line;
using Plane = Autodesk.Revit.DB.Plane;
using MepCurveUtils = RevitCommon.MepCurveUtils;

namespace MainUi.BreakMep
{
    public sealed class BreakMepWindowViewModel : NaiveVmBase
    {
        /// <summary>
        /// Length below which two positions count as the same: picked second points closer than
        /// this along the pipe are rejected, a gap within it is skipped, and two-point breaks need
        /// more than this between the points.
        /// </summary>
        private const double ShortCurveTolerance = 0.0025602645572916664;
        /// <summary>
        /// Angle tolerance passed to IsParallelTo; curves running along the view direction within
        /// it are filtered out of every pick, since they are seen end-on.
        /// </summary>
        private const double ParallelAngleTolerance = 0.0017453292519943279;

        private readonly IList<CheckListItemData<RegularMepType>> _mepTypes;
        private BreakType _breakType;
        private double _spacing;
        private SpacingAlign _spacingAlign;
        private bool _isView3D;
        private bool _goToSnapping;

        private MEPCurve? _hitElem;          // 全局鼠标首选点类型为“管线”的首先二次捕捉到的管线
        private XYZ? _firstPoint;            // 二次捕捉到管线上的首点
        private XYZ? _secondPoint;

        private string TipForFirstPoint() => "在管线上拾取打断“起点”位置。";

        private string TipForSecondPoint() => "在同一管线上拾取打断“终点”位置。";

        public BreakMepWindowViewModel()
        {
            // Every MEP type in the checklist starts out selected.
            _mepTypes = new List<CheckListItemData<RegularMepType>>();
            var items = EnumExt.GetCheckListItemData<RegularMepType>();
            foreach (var v in items)
                v.IsSelected = true;
            MepTypes.AddRange(items);
        }

        protected override void Init()
        {
            // Decides the picking mode: 3D views always use the point-on-element picker, whatever
            // AllowSnap says.
            IsView3D = Workspace.UiApp.ActiveUIDocument.ActiveGraphicalView is View3D;
            AllowSnap = Workspace.GuiConfig.AllowSnapPickPoint;
        }

        protected override void Reset()
        {
            _hitElem = null;
            _firstPoint = null;
            _secondPoint = null;
        }

        public IList<CheckListItemData<RegularMepType>> MepTypes => _mepTypes;

        public BreakType BreakType
        {
            get => _breakType;
            set => Set(() => BreakType, ref _breakType, value);
        }

        public double Spacing
        {
            get => _spacing;
            set => Set(() => Spacing, ref _spacing, value);
        }

        public SpacingAlign SpacingAlign
        {
            get => _spacingAlign;
            set => Set(() => SpacingAlign, ref _spacingAlign, value);
        }

        public bool IsView3D
        {
            get => _isView3D;
            set => Set(() => IsView3D, ref _isView3D, value);
        }

        public bool AllowSnap
        {
            get => _goToSnapping;
            set
            {
                Set(() => AllowSnap, ref _goToSnapping, value);
                // The setting is written back to the shared GUI config, so it carries over to the
                // next use of the command.
                Workspace.GuiConfig.AllowSnapPickPoint = value;
                // If a pick is running and no commit is under way, the picker is told to continue;
                // a Continued result sets Repick in the pick loops, so the next pass rereads
                // AllowSnap and may switch picker.
                if ((IsPickingMain || IsPickingSlave) && !IsCommitting)
                    PickingTracker.ContinuePicking();
            }
        }

        public MEPCurve? HitElem
        {
            get => _hitElem;
            set => _hitElem = value;
        }

        public XYZ? FirstPoint
        {
            get => _firstPoint;
            set => _firstPoint = value;
        }

        public XYZ? SecondPoint
        {
            get => _secondPoint;
            set => _secondPoint = value;
        }

        /// <summary>
        /// Starts the pick-and-commit loop once the window has been shown.
        /// </summary>
        protected override void ContentRendered()=>RaiseLoopCmd.Execute(null);

        protected override void SingleLoop(UIApplication uiApp)
        {
            // The round stops here whenever the first pick ends without a usable curve and point,
            // such as on cancel or on a Finished result with no host element.
            TryPickMain(uiApp);
            if (HitElem == null || FirstPoint == null)
                return;

            switch (BreakType)
            {
                case BreakType.OnePoint:
                    if (FirstPoint != null)
                        TryCommit(uiApp);
                    break;
                case BreakType.TwoPoint:
                    TryPickSlave(uiApp);
                    if (FirstPoint != null && SecondPoint != null)
                        TryCommit(uiApp);
                    break;
                default:
                    // Any BreakType value other than the two handled ones is rejected.
                    throw new ArgumentOutOfRangeException(nameof(BreakType));
            }
        }

        protected override void PickMain(UIApplication uiApp)
        {
            var cmdAid = new CmdAid(uiApp);

            // Cleared before picking, so a cancelled or empty pick cannot leave the previous
            // round's curve and point behind.
            HitElem = null;
            FirstPoint = null;
            do
            {
                // Reset on each pass; only the branches that set it again run another pass.
                Repick = false;
                if (IsView3D || !AllowSnap) // 三维视图，或者不开启捕捉点
                {
                    var picker = new PointOnElementPicker(cmdAid.UiDoc)
                    {
                        AllowLink = false,
                        Prompt = TipForFirstPoint()
                    };

                    picker.ElemPredicates.Add(a => !a.Pinned); // 没钉选
                    picker.ElemPredicates.Add(a => MepCategoryUtils.ToTypes(MepCategories).Contains(a.GetType())); // 属于选定的管线类别
                    picker.ElemPredicates.Add(a => !(a as MEPCurve).GetDirectionVector().IsParallelTo(cmdAid.View.ViewDirection, ParallelAngleTolerance)); // 不与视线方向平行

                    switch (picker.Execute())
                    {
                        case PickerResult.Finished:
                            // A Finished result with no host element sets neither the point nor
                            // Repick, so the loop ends with HitElem still null.
                            if (picker.PickedData.HostElemWraps.Count > 0)
                            {
                                var refWrap = picker.PickedData.RefWraps[0];
                                var line = refWrap.ElemWrap.GetLine(false);
                                var point = refWrap.GlobalPoint;
                                // The click is projected onto the curve's unbounded line and then
                                // checked against the bounded segment; for a pipe from 0 to 10, a
                                // projection at 12 or exactly at 0 forces a repick, since an
                                // endpoint has nothing to split.
                                var projPoint = point.UnboundProject(line);
                                if (line.Contains(projPoint) && !line.IsEndPoint(projPoint))
                                {
                                    FirstPoint = projPoint;
                                    HitElem = (MEPCurve)refWrap.ElemWrap.Elem;
                                }
                                else
                                    Repick = true;
                            }

                            break;
                        case PickerResult.Cancelled:
                        case PickerResult.Failed:
                            // Cancel and failure are handled alike: nothing is kept, no repick
                            // happens, LoopNext is cleared and the view is told to cancel.
                            LoopNext = false;
                            Messenger.Default.Send(MessageToken.CancelToView);
                            break;
                        case PickerResult.Continued:
                            Repick = true;
                            break;
                        case PickerResult.Undoing:
                        case PickerResult.Redoing:
                            //处理一下撤销操作，以刷新视图
                            BreakAndReloopAsync();
                            break;
                    }
                }
                else // 普通视图，且开启捕捉点
                {
                    Transaction? trans = null;
                    SubTransaction? subTrans = null;
                    try
                    {
                        // A SubTransaction can only be started inside an open transaction, so one
                        // is used when the document is already modifiable and a full Transaction
                        // otherwise.
                        if (cmdAid.Doc.IsModifiable)
                        {
                            subTrans = new SubTransaction(cmdAid.Doc);
                            subTrans.Start();
                        }
                        else
                        {
                            trans = new Transaction(cmdAid.Doc, "临时工作平面");
                            trans.Start();
                        }

                        // Gives the view a work plane through its origin that faces the viewer,
                        // for the duration of this pick only.
                        var sketchPlane = PlaneRevit.CreateByNormalAndOrigin(cmdAid.View.ViewDirection, cmdAid.View.Origin);
                        cmdAid.View.SketchPlane = SketchPlane.Create(cmdAid.Doc, sketchPlane);

                        var picker = new MepRayHitPicker(cmdAid.UiDoc, new[] { typeof(MEPCurve) })
                        {
                            Prompt = TipForFirstPoint()
                        };

                        picker.Predicates.Add(a => !a.Pinned); // 没钉选
                        picker.Predicates.Add(a => MepCategoryUtils.ToTypes(MepCategories).Contains(a.GetType())); // 属于选定的管线类别
                        picker.Predicates.Add(a => !a.GetDirectionVector().IsParallelTo(cmdAid.View.ViewDirection, ParallelAngleTolerance)); // 不与视线方向平行

                        switch (picker.Execute())
                        {
                            case PickerResult.Finished:
                                // Only the first hit element and its first hit point are used; the
                                // point is projected onto the unbounded line, and whether it lies
                                // inside the pipe is checked later by the break methods, which
                                // throw InvalidOperationException into Commit's catch.
                                if (picker.HitResults.Any() && picker.HitElements.All(RevitCommon.ElementPredicates.IsRegularMep))
                                {
                                    HitElem = picker.HitResults.First().Key;
                                    FirstPoint = picker.HitResults.First().Value.First().UnboundProject(HitElem.GetLine());
                                    Repick = false;
                                }
                                else
                                    Repick = true;
                                break;
                            case PickerResult.Cancelled:
                            case PickerResult.Failed:
                                LoopNext = false;
                                Messenger.Default.Send(MessageToken.CancelToView);
                                break;
                            case PickerResult.Continued:
                                Repick = true;
                                break;
                            case PickerResult.Undoing:
                            case PickerResult.Redoing:
                                //处理一下撤销操作，以刷新视图
                                BreakAndReloopAsync();
                                break;
                        }
                    }
                    finally
                    {
                        // The zoom rectangle is read before the temporary transaction is disposed
                        // and applied again afterwards, so the view stays where it was; disposing
                        // without a commit rolls back the sketch plane.
                        var uidoc = UiDocumentExt.GetActiveUIView(cmdAid.UiDoc);
                        var zoomCorners = uidoc.GetZoomCorners();
                        trans?.Dispose();
                        subTrans?.Dispose();
                        uidoc.ZoomAndCenterRectangle(zoomCorners[0], zoomCorners[1]);
                    }
                }
            } while (Repick);
        }

        protected override void PickSlave(UIApplication uiApp)
        {
            var cmdAid = new CmdAid(uiApp);

            // Only the second point is cleared; HitElem and FirstPoint from the first pick stay in
            // place for the same-pipe checks below.
            SecondPoint = null;
            do
            {
                Repick = false;
                if (IsView3D || !AllowSnap) // 三维视图，或者不开启捕捉点
                {
                    var picker = new PointOnElementPicker(cmdAid.UiDoc)
                    {
                        AllowLink = false,
                        Prompt = TipForSecondPoint()
                    };

                    picker.ElemPredicates.Add(a => !a.Pinned); // 没钉选
                    picker.ElemPredicates.Add(a => MepCategoryUtils.ToTypes(MepCategories).Contains(a.GetType())); // 属于选定的管线类别
                    picker.ElemPredicates.Add(a => !(a as MEPCurve).GetDirectionVector().IsParallelTo(cmdAid.View.ViewDirection, ParallelAngleTolerance)); // 不与视线方向平行

                    switch (picker.Execute())
                    {
                        case PickerResult.Finished:
                            // Only a point on the first picked pipe is accepted; a point on
                            // another pipe falls through with no Repick, leaving SecondPoint null,
                            // so SingleLoop skips the commit.
                            if (picker.PickedData.HostElemWraps.Count > 0 && picker.PickedData.HostElemWraps[0].Id == HitElem!.Id)
                            {
                                var refWrap = picker.PickedData.RefWraps[0];
                                var line = refWrap.ElemWrap.GetLine(false);
                                var point = refWrap.GlobalPoint;
                                var projPoint = point.UnboundProject(line);
                                if (line.Contains(projPoint) && !line.IsEndPoint(projPoint))
                                {
                                    SecondPoint = projPoint;
                                }
                                else
                                    Repick = true;
                            }
                            break;
                        case PickerResult.Cancelled:
                        case PickerResult.Failed:
                            LoopNext = false;
                            Messenger.Default.Send(MessageToken.CancelToView);
                            break;
                        case PickerResult.Continued:
                            Repick = true;
                            break;
                        case PickerResult.Undoing:
                        case PickerResult.Redoing:
                            //处理一下撤销操作，以刷新视图
                            BreakAndReloopAsync();
                            break;
                    }
                }
                else // 普通视图，且开启捕捉点
                {
                    Transaction? trans = null;
                    SubTransaction? subTrans = null;
                    try
                    {
                        if (cmdAid.Doc.IsModifiable)
                        {
                            subTrans = new SubTransaction(cmdAid.Doc);
                            subTrans.Start();
                        }
                        else
                        {
                            trans = new Transaction(cmdAid.Doc, "临时工作平面");
                            trans.Start();
                        }

                        var sketchPlane = PlaneRevit.CreateByNormalAndOrigin(cmdAid.View.ViewDirection, cmdAid.View.Origin);
                        cmdAid.View.SketchPlane = SketchPlane.Create(cmdAid.Doc, sketchPlane);

                        var picker = new MepRayHitPicker(cmdAid.UiDoc, new[] { typeof(MEPCurve) })
                        {
                            Prompt = TipForSecondPoint(),
                        };

                        picker.Predicates.Add(a => !a.Pinned); // 没钉选
                        picker.Predicates.Add(a => MepCategoryUtils.ToTypes(MepCategories).Contains(a.GetType())); // 属于选定的管线类别
                        picker.Predicates.Add(a => !a.GetDirectionVector().IsParallelTo(cmdAid.View.ViewDirection, ParallelAngleTolerance)); // 不与视线方向平行

                        switch (picker.Execute())
                        {
                            case PickerResult.Finished:
                                if (picker.HitResults.Any() && picker.HitElements.All(RevitCommon.ElementPredicates.IsRegularMep))
                                {
                                    var result = picker.HitResults.First();
                                    var hitMep = result.Key;
                                    var hitPoint = result.Value.First();
                                    // In the snapping branch, a hit on another pipe forces a
                                    // repick instead of ending the pick.
                                    if (hitMep.Id != HitElem!.Id)
                                    {
                                        Repick = true;
                                        break;
                                    }

                                    var line = HitElem.GetLine();
                                    // Distance measured along the pipe direction between the two
                                    // picks; it must exceed ShortCurveTolerance, so a second click
                                    // on top of the first is rejected.
                                    var distance = FirstPoint!.DistanceOnVector(hitPoint, line.Direction);
                                    if (distance.GreaterThan(ShortCurveTolerance))
                                    {
                                        SecondPoint = hitPoint.UnboundProject(line);
                                    }
                                    else
                                    {
                                        Repick = true;
                                    }
                                }
                                else
                                    Repick = true;
                                break;
                            case PickerResult.Cancelled:
                            case PickerResult.Failed:
                                LoopNext = false;
                                Messenger.Default.Send(MessageToken.CancelToView);
                                break;
                            case PickerResult.Continued:
                                Repick = true;
                                break;
                            case PickerResult.Undoing:
                            case PickerResult.Redoing:
                                //处理一下撤销操作，以刷新视图
                                BreakAndReloopAsync();
                                break;
                        }
                    }
                    finally
                    {
                        var uidoc = UiDocumentExt.GetActiveUIView(cmdAid.UiDoc);
                        var zoomCorners = uidoc.GetZoomCorners();
                        trans?.Dispose();
                        subTrans?.Dispose();
                        uidoc.ZoomAndCenterRectangle(zoomCorners[0], zoomCorners[1]);
                    }
                }
            } while (Repick);
        }

        protected override void Commit(UIApplication uiApp, Transaction trans)
        {
            // Both points are projected onto the picked curve's line before breaking, so off-axis
            // picks land on the pipe centreline.
            var line = HitElem.GetLine();
            var firstPoint = FirstPoint.UnboundProject(line);
            try
            {
                trans.SetName("打断管线");
                switch (BreakType)
                {
                    case BreakType.OnePoint:
                        // The gap width and alignment come from the window's Spacing and
                        // SpacingAlign properties.
                        BreakMepWithSpacing(HitElem!, firstPoint, Spacing, SpacingAlign);
                        break;
                    case BreakType.TwoPoint:
                        var secondPoint = SecondPoint!.UnboundProject(line);
                        BreakMepWithTwoPoint(HitElem!, firstPoint, secondPoint);
                        break;
                }
            }
            catch (Exception e)
            {
                // Any failure, including the argument and projection checks in the break methods,
                // is shown in a dialog instead of propagating.
                TaskDialog.Show(Locale.Application.AppName, $"打断管线发生错误：{Environment.NewLine}{e.Message}");
            }
        }

        /// <summary>
        ///     <para>打断一根给定的管线，</para>
        ///     <para>并使两管线之间产生一个给定的距离。</para>
        /// </summary>
        /// <param name="mepCurve">管线，不能为null</param>
        /// <param name="point">断开的位置，不能为null</param>
        /// <param name="spacing">产生的间距</param>
        /// <param name="spacingAlign">间距对齐的策略</param>
        /// <exception cref="T:System.ArgumentNullException">当mepCurve为null</exception>
        /// <exception cref="T:System.ArgumentException">当point为null</exception>
        /// <exception cref="T:System.ArgumentException">当spacing为负</exception>
        /// <exception cref="T:System.InvalidOperationException">
        ///     <para>当给定的point在管线上无投影时。</para>
        ///     <para>当管线无法打断时。</para>
        /// </exception>
        private void BreakMepWithSpacing(MEPCurve mepCurve, XYZ point, double spacing, SpacingAlign spacingAlign)
        {
            // ReSharper disable InvertIf

            mepCurve.AssertNotNull(nameof(mepCurve));
            point.AssertNotNull(nameof(point));

            // A negative gap is rejected before any element is touched.
            if (spacing.IsNegative())
                throw ExceptionHelper.ArgumentNegative(nameof(spacing), spacing);


            // The geometry used here comes from HitElem and FirstPoint; the point argument is used
            // further down only to choose the direction of each trim.
            var line = HitElem!.GetLine();
            var firstPoint = FirstPoint!.UnboundProject(line);

            var curveLength = line.Length;
            // A gap longer than the whole pipe cannot fit, for example a gap of 12 on a pipe of
            // length 10.
            if (spacing.GreaterThan(curveLength))
                throw new InvalidOperationException("间隙长度超过管长。");

            if (!line.Contains(firstPoint))
                throw new InvalidOperationException("给定的点在管线上没有投影。");

            MEPCurve? newMepCurve = null;
            // At an endpoint there is nothing to split, so only the connector there is
            // disconnected, and newMepCurve stays null.
            if (line.IsEndPoint(firstPoint))
            {
                var c = mepCurve.GetConnectorCloseTo(firstPoint, ConnectorType.End);
                if (c != null) 
                    MepCurveUtils.DisconnectConnector(c);
            }
            else
            {
                newMepCurve = MepCurveUtils.BreakCurve(mepCurve, firstPoint);
            }


            // A gap of about zero leaves a plain split with the two pieces touching.
            if (spacing.IsAlmostZero(ShortCurveTolerance))
                return;

            // With no new piece, length1 is 0 and length2 is the whole pipe; otherwise the two
            // lengths add up to the original length, e.g. 3 and 7 for a cut 3 from one end of a
            // 10-long pipe.
            var newLine = newMepCurve?.GetLine();
            var length1 = newLine?.Length ?? 0;
            var length2 = curveLength - length1;

            var e1 = (Element) mepCurve;
            var e2 = newMepCurve;
            // After this swap e1 is always the longer piece and e2 the shorter; at an endpoint e1
            // is the original pipe and e2 is null.
            if (length2.Compare(length1) == -1)
            {
                e1 = newMepCurve;
                e2 = mepCurve;
            }

            var shortLength = length1 > length2 ? length2 : length1;
            var longLength = length1 > length2 ? length1 : length2;
            var d1 = 0.0;
            var d2 = 0.0;
            var e1x = e1;
            var e2x = e2;
            // d1 is trimmed from the longer piece and d2 from the shorter; with pieces 7 and 3,
            // Center gives 2 and 2 for a gap of 4, and 5 and 3 for a gap of 8; Longer gives 0 and
            // 4 for a gap of 4; Shorter gives 4 and 0 for a gap of 4.
            switch (spacingAlign)
            {
                // At an endpoint shortLength is 0, so in every alignment the whole gap goes to d1
                // and the null e2 is never touched.
                case SpacingAlign.Center:
                    var half = spacing / 2;
                    if (half.GreaterThan(shortLength))
                    {
                        d2 = shortLength;
                        d1 = spacing - d2;
                    }
                    else
                    {
                        d1 = half;
                        d2 = half;
                    }
                    break;
                case SpacingAlign.Longer:
                    if (spacing.GreaterThan(shortLength))
                    {
                        d2 = shortLength;
                        d1 = spacing - d2;
                    }
                    else
                    {
                        d1 = 0;
                        d2 = spacing;
                    }
                    break;
                case SpacingAlign.Shorter:
                    if (spacing.GreaterThan(longLength))
                    {
                        d1 = longLength;
                        d2 = spacing - d1;
                    }
                    else
                    {
                        d1 = spacing;
                        d2 = 0;
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(spacingAlign));
            }

            if (!d1.IsAlmostZero())
            {
                // 当延伸量刚好等于e1管线长度时，会报异常。
                // 当延伸量加上管线长度超过上下限时报异常。
                var line1 = e1.GetLine();
                // When the longer piece would be trimmed to nothing it is deleted instead, and e1x
                // is cleared so it is not extended.
                if (line1.Length.AlmostEquals(d1))
                {
                    e1.Delete();
                    e1x = null;
                }
                else
                {
                    // The direction is chosen relative to the break point, and a negative amount
                    // is passed so the piece pulls back from the break.
                    var direction1 = line1!.GetDirectionReferPoint(point, true);
                    if (e1x is MEPCurve m1)
                        m1.Extend(direction1, -d1);
                }
            }

            if (!d2.IsAlmostZero())
            {
                var line2 = e2.GetLine();
                // The shorter piece is deleted when the trim equals its length, as in the Center
                // example with a gap of 8 and a short piece of 3.
                if (line2.Length.AlmostEquals(d2))
                {
                    e2.Delete();
                    e2x = null;
                    return;
                }

                var direction2 = line2!.GetDirectionReferPoint(point, true);
                if (!(e2x is MEPCurve m2)) return;
                m2.Extend(direction2, -d2);
            }
        }

        /// <summary>
        ///     删除给定的管在两个打断点之间的管。
        ///     终点距起点的距离可以为正或者负。
        /// </summary>
        /// <param name="mepCurve">管线，不能为null</param>
        /// <param name="point1">打断点，不能为null</param>
        /// <param name="point2">打断点，不能为null</param>
        /// <exception cref="T:System.ArgumentNullException">当mepCurve为null</exception>
        /// <exception cref="T:System.ArgumentNullException">当point1为null</exception>
        /// <exception cref="T:System.ArgumentNullException">当point2为null</exception>
        /// <exception cref="T:System.InvalidOperationException">
        ///     <para>当给定的point1与point2在管线上无投影时。</para>
        ///     <para>当管线无法打断时。</para>
        /// </exception>
        private void BreakMepWithTwoPoint(MEPCurve mepCurve, XYZ point1, XYZ point2)
        {
            // ReSharper disable InvertIf

            mepCurve.AssertNotNull(nameof(mepCurve));
            point1.AssertNotNull(nameof(point1));
            point2.AssertNotNull(nameof(point2));

            // The distance between the two given points must exceed ShortCurveTolerance.
            var spacing = point1.DistanceTo(point2);
            if (spacing <= ShortCurveTolerance)
                throw new ArgumentException("打断的两点距离过近。");

            // The line is taken from HitElem once, before any break, so both projections refer to
            // the original pipe's geometry.
            var line = HitElem!.GetLine().Clone() as Line;
            var start = FirstPoint!.UnboundProject(line).Clone();
            var end = SecondPoint!.UnboundProject(line).Clone();


            // Both projected points must lie on the bounded pipe; either one outside it aborts
            // before any split.
            if (!line!.Contains(start) || !line.Contains(end))
                throw new InvalidOperationException("给定的点在管线上没有投影。");

            MEPCurve m1;
            // If the start is an endpoint there is no first split, and the whole pipe is the
            // candidate for the second one.
            if (line.IsEndPoint(start))
            {
                m1 = mepCurve;
            }
            else
            {
                var breakCurve = MepCurveUtils.BreakCurve(mepCurve, start);
                var line1 = breakCurve.GetLine();
                // After the first split, the piece that still contains the end point is kept as
                // m1, whichever piece BreakCurve returns.
                m1 = line1.Contains(end) ? breakCurve : mepCurve;
            }

            var l1 = m1.GetLine();

            MEPCurve m2;
            // If the end point is already an end of m1, m1 is exactly the span between the two
            // points.
            if (l1.IsEndPoint(end))
            {
                m2 = m1;
            }
            else
            {
                var break2Curve = MepCurveUtils.BreakCurve(m1, end);
                var l2 = break2Curve.GetLine();
                // After the second split, the piece that has the start point as an end is the span
                // between the points.
                m2 = l2.IsEndPoint(start) ? break2Curve : m1;
            }

            // Worked example: pipe 0 to 10, points 3 and 7; the split at 3 keeps the piece 3 to
            // 10, the split at 7 picks 3 to 7, and that piece is deleted, leaving 0 to 3 and 7 to
            // 10.
            m2.Delete();
        }

        protected override void HandleKeyUp(System.Windows.Forms.KeyEventArgs e)
        {
            // Marked as handled up front; only keys outside the list below are passed on.
            e.Handled = true;
            switch (e.KeyData)
            {
                // Q and E choose the break type, while G, T and B choose the gap alignment for
                // one-point breaks.
                case System.Windows.Forms.Keys.Q:
                    BreakType = BreakType.OnePoint;
                    break;
                case System.Windows.Forms.Keys.E:
                    BreakType = BreakType.TwoPoint;
                    break;
                case System.Windows.Forms.Keys.G:
                    SpacingAlign = SpacingAlign.Center;
                    break;
                case System.Windows.Forms.Keys.T:
                    SpacingAlign = SpacingAlign.Shorter;
                    break;
                case System.Windows.Forms.Keys.B:
                    SpacingAlign = SpacingAlign.Longer;
                    break;
                default:
                    // Any other key is left unhandled for other handlers.
                    e.Handled = false;
                    break;
            }
        }

        protected override void HandleMsg(MessageToken mt)
        {
        }
    }
}
