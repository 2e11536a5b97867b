/*
 * Commits a fixed-dimension saddle bend operation inside a transaction supplied by the caller. The
 * selected lines, obstacles and dimension settings held by the base view model go to
 * OsbUiUtils.GenSaddleBends, which returns the bend operations to run. Each operation runs in its
 * own sub-transaction, so one failed bend is dropped without undoing bends that already succeeded.
 * The kinds of failure seen decide which warning is queued, and the outer transaction is named
 * after the number of successes. Any queued warning is shown at the end, even if generation itself
 * throws.
 */
using System;
using System.Linq;
using System.Text;
using Common;
using UiCommon;
using MepConnection;
using RevitCommon;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;

namespace MainUi.OffsetSaddleBend
{
    public sealed class SaddleBendDimensionViewModel : OsbDimVmBase
    {
        protected override string PICK_MAIN_PROMPT => "拾取生成翻弯的“管线”，右键、空格或回车完成";
        protected override string PICK_SLAVE_PROMPT => "拾取“障碍物”，右键、空格或回车完成";
        protected override string MAIN_CATEGORY_TEXT => "定尺翻弯类别";

        protected override void Commit(UIApplication uiApp, Transaction trans)
        {
            // With no lines or no obstacles there is nothing to bend, so the method returns before
            // any warning is queued or shown.
            if (!BatchElems.Any() || !ObstacleElemWraps.Any())
            {
                return;
            }
            var aid = new RevitCommon.CmdAid(uiApp);
            try
            {
                // Mode and NetDistMode are combined into one dimension-info object; insulation
                // usage becomes a size type; the active graphical view is passed in as well.
                var saddleBends = OsbUiUtils.GenSaddleBends(BatchElems, ObstacleElemWraps,
                    new OsbDimensionInfo(this.Mode, NetDistMode), Distance, Height, Angle, Orient,
                    InsulationUsage.ToSizeType(), uiApp.ActiveUIDocument.ActiveGraphicalView);

                if (saddleBends.Count > 0)
                {
                    var successCount = 0;
                    var hasFailedInsertMepFitting = false;
                    var hasFailedInsertDirectConnector = false;
                    foreach (var sb in saddleBends)
                    {
                        try
                        {
                            // The sub-transaction is disposed whether or not Execute throws, so a
                            // failed bend leaves the document as it was before that bend.
                            using (var sub = new Autodesk.Revit.DB.SubTransaction(aid.Doc))
                            {
                                sub.Start();
                                sb.Execute();
                                // Only a committed sub-transaction counts. For example, 3 bends
                                // with one fitting failure give successCount 2, and the
                                // transaction is named "定尺翻弯 * 2".
                                if (sub.Commit() == TransactionStatus.Committed)
                                {
                                    successCount++;
                                }
                            }
                        }
                        catch (InvalidOperationException e) when (e.Message.OrdinalEquals("偏移/翻弯方向上没有障碍物"))
                        {                            
                            // These two message-matched failures are skipped without setting a
                            // flag, so on their own they queue no warning.
                            continue;
                        }
                        catch (InvalidOperationException e) when (e.Message.OrdinalEquals("翻弯尺寸不足，请尝试增加角度、距离，或减少高度。"))
                        {
                            continue;
                        }
                        catch (FailedInsertMepFittingException)
                        {
                            // A fitting-insertion failure takes priority over a connector failure
                            // when the warning is chosen below.
                            hasFailedInsertMepFitting = true;
                            continue;
                        }
                        catch (MepCurveException)
                        {
                            hasFailedInsertDirectConnector = true;
                            continue;
                        }
                        catch (Exception e)
                        {
                            // Unexpected exceptions are reported, and the loop then moves on to
                            // the next bend.
                            Common.DiagnosticUtils.Diagnostic(e);
                        }
                    }
                    // set failed reason
                    if (successCount < saddleBends.Count)
                    {
                        if (hasFailedInsertMepFitting)
                        {
                            OsbUtils.SetShowWarning("请检查布管系统配置，以及管件族的配置。");
                        }
                        else if (hasFailedInsertDirectConnector)
                        {
                            OsbUtils.SetShowWarning("翻弯尺寸不足，请尝试增加角度、距离，或减少高度。");
                        }
                    }
                    // set transaction name
                    trans.SetName($"定尺翻弯 * {successCount}");
                }
                else
                {
                    // When nothing could be generated, all candidate causes are queued as one
                    // multi-line warning.
                    var sb = new StringBuilder();
                    sb.AppendLine("未能求出有效的翻弯操作");
                    sb.AppendLine("请检查布管系统配置，以及管件族的配置。");
                    sb.AppendLine("翻弯尺寸不足，请尝试增加角度、距离，或减少高度。");
                    OsbUtils.SetShowWarning(sb.ToString());
                }
            }
            finally
            {
                // Runs on every path after the empty-input check, so warnings queued before an
                // exception are still shown.
                OsbUtils.TryShowWarning();
            }
        }
    }
}
