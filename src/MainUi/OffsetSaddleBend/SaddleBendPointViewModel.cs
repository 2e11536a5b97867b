/*
 * Runs a point-to-point saddle bend on MEP curves. The base pick gives the first curve HitElem1
 * and the point Point1. A second pick, either by ray-hit snapping or by a point on an element,
 * must land on a curve that is parallel to HitElem1 and connected to it; that pick sets HitElem2,
 * Point2 and MeasureLength and adds the curve to BatchElems. Each pick records its outcome in the
 * Repick and LoopNext flags. Commit groups BatchElems into routes, generates bends between the two
 * points and runs each bend in its own subtransaction, collecting warnings that it shows at the
 * end.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using GalaSoft.MvvmLight.Messaging;
using MepConnection;
using RevitCommon;
using UiCommon;

namespace MainUi.OffsetSaddleBend
{
    public sealed class SaddleBendPointViewModel : OsbPntVmBase
    {
        protected override string PICK_MULTI_PROMPT { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "拾取批量翻弯的“管线”，右键、空格或回车完成"; } }

        protected override string PICK_MAIN_PROMPT { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "拾取翻弯“起点”中心位置"; } }

        protected override string PICK_SLAVE_PROMPT { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "拾取翻弯“终点”中心位置"; } }

        protected override string MAIN_CATEGORY_TEXT { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "定点翻弯类别"; } }

        /// <summary>
        /// The curve that holds the end point. It is cleared at the start of every second-point
        /// pick.
        /// </summary>
        private MEPCurve m_hitElem2;

        public MEPCurve HitElem2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_hitElem2; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { m_hitElem2 = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void PickSlave(UIApplication uiApp)
        {
            // Clearing these first means a cancelled or failed pick leaves no end point left over
            // from an earlier round.
            HitElem2 = null;
            Point2 = null;

            base.PickSlave(uiApp);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void PickSlaveSnap(UIApplication uiApp)
        {
            var mepRouteFinder = new MepRouteFinder();
            var picker = new MepRayHitPicker(uiApp.ActiveUIDocument)
            {
                Prompt = PICK_SLAVE_PROMPT,
            };
            // Hits are accepted only on the first curve itself or on elements MepRouteFinder
            // reports as connected to it, so both points lie on one run.
            picker.Predicates.Add(elem => elem.Id == HitElem1.Id || mepRouteFinder.IsConnected(elem, HitElem1));
            var res = picker.Execute();
            switch (res)
            {
                case PickerResult.Finished:
                    if (picker.HitResults.Any())
                    {
                        var elem = picker.HitResults.First().Key;
                        // Only the first hit element and its first hit point are used.
                        var pt = picker.HitResults.First().Value.First();
                        if (elem.IsCenterParallelTo(HitElem1, Constants.AngleTolerance))
                        {
                            // Both DistanceOnVector results, taken along each curve's direction,
                            // must exceed ShortCurveTolerance; otherwise the pick is silently
                            // repeated. This path measures with the raw hit point, while the
                            // point-on-element path measures with the projected point.
                            var dist1 = Point1.DistanceOnVector(pt, HitElem1.GetDirectionVector());
                            var dist2 = Point1.DistanceOnVector(pt, elem.GetDirectionVector());
                            if (!dist1.GreaterThan(Constants.ShortCurveTolerance, Constants.Epsilon) || !dist2.GreaterThan(Constants.ShortCurveTolerance, Constants.Epsilon))
                            {
                                Repick = true;
                                return;
                            }

                            HitElem2 = elem;
                            // Projecting onto the unbounded line of the second curve puts Point2
                            // on that curve's axis.
                            Point2 = pt.UnboundProject(HitElem2.GetLine());
                            // The length is converted by UnitFtToMm and formatted with no
                            // decimals, for example 457.2 becomes "457".
                            MeasureLength = dist1.UnitFtToMm().ToString("f0");
                            Repick = false;
                            // SameElemComparer keeps the second curve from entering the batch
                            // twice across repicks.
                            if (!BatchElems.Contains(HitElem2, SameElemComparer.Default))
                                BatchElems.Add(HitElem2);
                        }
                        else
                        {
                            Repick = true;
                            TaskDialog.Show(Locale.Application.AppName, "定点翻弯的管线首尾端必须平行，请重新拾取第二点");
                        }
                    }
                    else
                    {
                        Repick = true;
                    }

                    break;
                // Cancelling or failing ends the loop and sends CancelToView to the view.
                case PickerResult.Cancelled:
                case PickerResult.Failed:
                    LoopNext = false;
                    Messenger.Default.Send(MessageToken.CancelToView);
                    break;
                case PickerResult.Continued:
                    Repick = true;
                    break;
                case PickerResult.PickingAborted:
                    LoopNext = true;
                    break;
                // Undo or redo during picking breaks out and restarts the loop asynchronously.
                case PickerResult.Undoing:
                case PickerResult.Redoing:
                    BreakAndReloopAsync();
                    break;
                default:
                    return;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void PickSlavePointOnElem(UIApplication uiApp)
        {
            var mepRouteFinder = new MepRouteFinder();
            var picker = new PointOnElementPicker(uiApp.ActiveUIDocument)
            {
                Prompt = PICK_SLAVE_PROMPT
            };
            // The picked element must satisfy all three predicates: it is regular MEP, it is
            // parallel to HitElem1, and it is connected to HitElem1.
            picker.ElemPredicates.Add(ElementPredicates.IsRegularMep);
            picker.ElemPredicates.Add(elem => (elem as MEPCurve).IsCenterParallelTo(HitElem1, Constants.AngleTolerance));
            picker.ElemPredicates.Add(elem => mepRouteFinder.IsConnected(elem, HitElem1));
            var result = picker.Execute();
            switch (result)
            {
                case PickerResult.Finished:
                    // Any pick that does not yield exactly one reference is repeated.
                    if (picker.PickedData.References.Count == 1)
                    {
                        var elem = picker.PickedData.HostElements.First() as MEPCurve;
                        var pt = picker.PickedData.References.First().GlobalPoint.UnboundProject(elem.GetLine());
                        var dist1 = Point1.DistanceOnVector(pt, HitElem1.GetDirectionVector());
                        var dist2 = Point1.DistanceOnVector(pt, elem.GetDirectionVector());
                        if (!dist1.GreaterThan(Constants.ShortCurveTolerance, Constants.Epsilon) || !dist2.GreaterThan(Constants.ShortCurveTolerance, Constants.Epsilon))
                        {
                            Repick = true;
                            return;
                        }

                        HitElem2 = elem;
                        Point2 = pt;
                        MeasureLength = dist1.UnitFtToMm().ToString("f0");
                        Repick = false;
                        if (!BatchElems.Contains(HitElem2, SameElemComparer.Default))
                            BatchElems.Add(HitElem2);
                    }
                    else
                    {
                        Repick = true;
                    }

                    break;
                case PickerResult.Cancelled:
                case PickerResult.Failed:
                    // Unlike the snap path, this path also clears Repick on cancel and abort.
                    Repick = false;
                    LoopNext = false;
                    Messenger.Default.Send(MessageToken.CancelToView);
                    break;
                case PickerResult.Continued:
                    Repick = true;
                    break;
                case PickerResult.PickingAborted:
                    Repick = false;
                    LoopNext = true;
                    break;
                case PickerResult.Undoing:
                case PickerResult.Redoing:
                    BreakAndReloopAsync();
                    break;
                default:
                    return;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Commit(UIApplication uiApp, Transaction trans)
        {
            var cmdAid = new CmdAid(uiApp);
            try
            {
                var curve1 = HitElem1.GetLine();
                var curve2 = HitElem2.GetLine();
                // Both points are projected onto their own curves' unbounded lines, so the bends
                // start and end on the curve axes.
                var pt1 = Point1.UnboundProject(curve1);
                var pt2 = Point2.UnboundProject(curve2);
                // BfsRegroup arranges BatchElems into routes with turning around disabled.
                var mepRouter = new MepRouteFinder
                {
                    AllowTurnAround = false
                };
                var routes = mepRouter.BfsRegroup(BatchElems);
                // Bends are generated along the first curve's direction, using the Height, Angle
                // and Orient settings.
                var bends = RoutePointSBUtils.GenPointSaddleBends(routes, pt1, pt2,
                    curve1.Direction, Height, Angle, Orient);
                if (bends.Count > 0)
                {
                    var count = 0;
                    var failednsertMepFitting = false;
                    var failedMepCurve = false;
                    // Because each bend has its own subtransaction, a failing bend is dropped
                    // while committed ones stay. count includes only bends whose commit reported
                    // Committed.
                    foreach (var bend in bends)
                    {
                        using (var sub = new SubTransaction(cmdAid.Doc))
                        {
                            // The two known InvalidOperationException messages are swallowed
                            // without a warning. Fitting and curve failures set flags, and any
                            // other exception goes to Diagnostic.
                            try
                            {
                                sub.Start();
                                bend.Execute();
                                if (sub.Commit() == TransactionStatus.Committed)
                                    count++;
                            }
                            catch (InvalidOperationException ex) when (ex.Message.OrdinalEquals("偏移/翻弯方向上没有障碍物"))
                            {
                            }
                            catch (InvalidOperationException ex) when (ex.Message.OrdinalEquals("翻弯尺寸不足，请尝试增加角度、距离，或减少高度。"))
                            {
                            }
                            catch (FailedInsertMepFittingException)
                            {
                                failednsertMepFitting = true;
                            }
                            catch (MepCurveException)
                            {
                                failedMepCurve = true;
                            }
                            catch (Exception ex)
                            {
                                ex.Diagnostic();
                            }
                        }
                    }

                    // A warning is queued only if some bends failed. A fitting failure takes
                    // precedence over the size message, and failures from the silently caught
                    // cases add no warning.
                    if (count < bends.Count)
                    {
                        if (failednsertMepFitting)
                        {
                            OsbUtils.SetShowWarning("请检查布管系统配置，以及管件族的配置。");
                        }
                        else if (failedMepCurve)
                        {
                            OsbUtils.SetShowWarning("翻弯尺寸不足，请尝试增加角度、距离，或减少高度。");
                        }
                    }

                    // The undo entry shows the number of bends that succeeded; for example, 3 of 5
                    // gives "批量定点翻弯 * 3".
                    trans.SetName("批量定点翻弯 * " + count);
                }
                else
                {
                    var sb = new StringBuilder();
                    sb.AppendLine("未能求出有效的翻弯操作");
                    sb.AppendLine("请检查布管系统配置，以及管件族的配置。");
                    sb.AppendLine("翻弯尺寸不足，请尝试增加角度、距离，或减少高度。");
                    OsbUtils.SetShowWarning(sb.ToString());
                }
            }
            finally
            {
                // The warning queued by SetShowWarning is shown here even if route grouping or
                // bend generation throws.
                OsbUtils.TryShowWarning();
            }
        }
    }
}
