/*
 * Commit step for offsets sized by distance, where picked pipes (BatchElems) are bent around
 * picked obstacles. Commit first checks the two selections, then asks OsbUiUtils.GenOffsets for a
 * list of SingleOffset operations. If that list is shorter than the pipe list, the user must
 * confirm before going on. Every operation runs PreBreak in a first pass and Execute in a second
 * pass, each step in its own SubTransaction inside the caller's transaction. Successes are
 * counted, one dialog explains the failures, and the transaction is named with the count.
 */
using MepConnection;
using RevitCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UiCommon;
using Common;

namespace MainUi.OffsetSaddleBend
{
    public sealed class OffsetDimensionViewModel : OsbDimVmBase
    {
        protected override string PICK_MAIN_PROMPT => "拾取生成偏移的“管线”，右键、空格或回车完成";
        protected override string PICK_SLAVE_PROMPT => "拾取“障碍物”，右键、空格或回车完成";
        protected override string MAIN_CATEGORY_TEXT => "定尺偏移类别";

        protected override void Commit(UIApplication uiApp, Transaction trans)
        {
            // Returns only when both lists are empty; if just one is empty, Commit still goes on
            // to GenOffsets.
            if (!BatchElems.Any() && !ObstacleElemWraps.Any())
            {
                return;
            }
            // An element picked both as a pipe and as an obstacle ends the commit silently;
            // SameElemComparer decides which elements are the same.
            if (BatchElems.Intersect(ObstacleElemWraps.Select(w => w.Elem), SameElemComparer.Default).Any())
            {
                return;
            }

            CmdAid aid = new CmdAid(uiApp);
            List<SingleOffset> singleOffsets = OsbUiUtils.GenOffsets(BatchElems, ObstacleElemWraps,
                new OsbDimensionInfo(Mode, NetDistMode),
                Distance, Height, Angle, Orient, InsulationUsage.ToSizeType(),
                uiApp.ActiveUIDocument.ActiveGraphicalView, this);

            if (singleOffsets.Any())
            {
                bool continue_ = false;
                // Fewer offsets than pipes means some pipes produced none. For example, 5 pipes
                // and 3 offsets opens the Yes/No dialog, and No leaves Commit with nothing changed
                // and the transaction unnamed.
                if (singleOffsets.Count() < BatchElems.Count())
                {
                    TaskDialogResult dr = TaskDialog.Show(
                        Locale.Application.AppName,
                        "存在相互垂直的主管线，或部分管线的净高度太小，是否继续执行操作?",
                        TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No);
                    continue_ = dr == TaskDialogResult.Yes;
                }
                else
                {
                    continue_ = true;
                }
                if (continue_)
                {
                    int succ = 0;
                    bool isInsertMepFittingFailed = false, isBreakCurveFailed = false;

                    // All PreBreak calls finish before any Execute starts. A PreBreak that throws
                    // is logged, and its sub-transaction is disposed uncommitted. That offset
                    // still takes part in the Execute pass.
                    foreach (var singleOffset in singleOffsets)
                    {
                        using (SubTransaction stran = new SubTransaction(aid.Doc))
                        {
                            try
                            {
                                stran.Start();
                                singleOffset.PreBreak();
                                stran.Commit();
                            }
                            catch (Exception e)
                            {
                                DiagnosticUtils.Diagnostic(e);
                            }
                        }
                    }

                    // succ rises only after the sub-transaction commits. The listed exception
                    // types skip to the next offset, while any other exception type leaves Commit.
                    foreach (var singleOffset in singleOffsets)
                    {
                        using (SubTransaction stran = new SubTransaction(aid.Doc))
                        {
                            try
                            {
                                stran.Start();
                                singleOffset.Execute();
                                stran.Commit();
                                succ++;
                            }
                            catch (InvalidOperationException e) when (e.Message.OrdinalEquals("偏移/翻弯方向上没有障碍物"))
                            {
                                continue;
                            }
                            catch (InvalidOperationException e) when (e.Message.OrdinalEquals("翻弯尺寸不足，请尝试增加角度、距离，或减少高度。"))
                            {
                                continue;
                            }
                            catch (FailedInsertMepFittingException)
                            {
                                // These flags only choose which dialog is shown after the loop;
                                // they do not stop later offsets from running.
                                isInsertMepFittingFailed = true;
                                continue;
                            }
                            catch (MepCurveException)
                            {
                                continue;
                            }
                            catch (MepCurveNotIsolateException)
                            {
                                isBreakCurveFailed = true;
                                continue;
                            }
                        }
                    }
                    // The dialog picks one cause in priority order: fitting failure first, then a
                    // pipe that could not be moved, otherwise the size message. The size message
                    // also covers the no-obstacle and MepCurveException skips. For example, 4
                    // offsets with 3 successes and one fitting failure shows the
                    // fitting-configuration message.
                    if (succ < singleOffsets.Count())
                    {
                        if (isInsertMepFittingFailed)
                        {
                            TaskDialog.Show(Locale.Application.AppName, "请检查布管系统配置，以及管件族的配置。");
                        }
                        else if (isBreakCurveFailed)
                        {
                            TaskDialog.Show(Locale.Application.AppName, "不能平移要执行偏移的管线，请检查是否存在管网联动的情况。");
                        }
                        else
                        {
                            TaskDialog.Show(Locale.Application.AppName, "翻弯尺寸不足，请尝试增加角度、距离，或减少高度。");
                        }
                    }
                    // The name is set whenever the user continued, even when succ is 0; for
                    // example, 3 successes give "定尺偏移 * 3".
                    trans.SetName($"定尺偏移 * {succ}");
                }
            }
            else
            {
                // Reached when GenOffsets returns an empty list; no sub-transaction has been
                // started at this point.
                TaskDialog.Show(Locale.Application.AppName, "未能求出有效的偏移操作。");
            }
        }
    }
}
