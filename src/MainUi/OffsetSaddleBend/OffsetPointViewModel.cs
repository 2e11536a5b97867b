/*
 * Commit step for offsets placed by two picked points. Point1 and Point2 are projected onto the
 * line of HitElem1. In batch mode, two planes normal to that line, one through each projected
 * point, cut every BatchElems pipe. Each pipe then gets its own SingleOffset in its own
 * sub-transaction, and the count of successes goes into the transaction name. Otherwise one
 * SingleOffset runs on HitElem1, and the known exception types end the commit with an explanatory
 * dialog.
 */
using System;
using RevitCommon;
using UiCommon;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using MepConnection;

namespace MainUi.OffsetSaddleBend
{
    /// <summary>
    /// 偏移操作
    /// </summary>
    public sealed class OffsetPointViewModel : OsbPntVmBase
    {
        protected override string PICK_MULTI_PROMPT => "拾取批量偏移的“管线”，右键、空格或回车完成";
        protected override string PICK_MAIN_PROMPT => "拾取偏移“起点”中心位置";
        protected override string PICK_SLAVE_PROMPT => "拾取偏移“终点方向”";
        protected override string MAIN_CATEGORY_TEXT => "定点偏移类别";

        protected override void Commit(UIApplication uiApp, Transaction trans)
        {
            CmdAid aid = new CmdAid(uiApp);
            Line wgLine = HitElem1.GetLine();
            XYZ absoluteUpPointPoint1 = Point1.UnboundProject(wgLine);
            XYZ absoluteUpPointPoint2 = Point2.UnboundProject(wgLine);
            XYZ offsetDirection;
            try
            {
                XYZ offset = null;
                if (IfBatch)
                {
                    // Both planes take wgLine's direction as their normal. For a pipe parallel to
                    // HitElem1, the cuts are therefore as far apart as the projected points.
                    Plane plane1 = PlaneRevit.CreateByNormalAndOrigin(wgLine.Direction, absoluteUpPointPoint1);
                    Plane plane2 = PlaneRevit.CreateByNormalAndOrigin(wgLine.Direction, absoluteUpPointPoint2);

                    int succ = 0;
                    foreach (MEPCurve batElem in BatchElems)
                    {
                        using (SubTransaction stran = new SubTransaction(aid.Doc))
                        {
                            stran.Start();

                            string id = batElem.Id.IntegerValue.ToString();
                            string type = batElem.GetType().Name;

                            Line line = batElem.GetLine();
                            // p1 is cut from the bounded line, so the start must lie on the pipe
                            // itself. p2 is cut from the unbound line, so the end may lie beyond
                            // the pipe's end.
                            var p1 = plane1.Intersect(line);
                            var p2 = plane2.Intersect(line.GetUnbound());
                            // A pipe that fails any of these checks has its sub-transaction rolled
                            // back and is skipped without counting.
                            if (!(p1 is null)
                                /*过滤掉要操作的点是管线的端点（有些二通支管是通的，会导致出问题）*/
                                && !line.IsEndPoint(p1) && !(p2 is null))
                            {
                                offsetDirection = batElem.GetSurveyDirection(Orient);
                                // The offset vector p2 - p1 runs from the start cut to the end
                                // cut; for example, cuts 1500 apart along the pipe give a vector
                                // of length 1500.
                                SingleOffset so
                                    = new SingleOffset(batElem, p1, Height, Angle, offsetDirection, p2 - p1);
                                try
                                {
                                    so.Execute();
                                    var status = stran.Commit();
                                    // succ rises only when Commit reports Committed.
                                    if (status == TransactionStatus.Committed)
                                    {
                                        succ++;
                                    }
                                }
                                catch (Exception e)
                                {
                                    // An exception from Execute or Commit is logged with the
                                    // element's id and type, then rolled back, and the loop moves
                                    // on. Such failures therefore never reach the dialogs below.
                                    Logger.Debug(e, "批量定点翻弯发生异常，图元ID：" + id + ", 类型：" + type);
                                    stran.RollBack();
                                }
                            }
                            else
                            {
                                stran.RollBack();
                            }
                        }
                    }
                    // In batch mode the name shows the count, for example "批量定点翻弯 * 2". The return
                    // skips the single-pipe branch.
                    trans.SetName("批量定点翻弯 * " + succ.ToString());
                    return;
                }
                else
                {
                    trans.SetName("定点偏移：" + HitElem1.GetType().Name);

                    // The vector runs along wgLine from projected Point1 to projected Point2. For
                    // example, projections at 1000 and 3500 along the line give a vector of length
                    // 2500 in the line's direction.
                    offset = Point2.UnboundProject(wgLine) - Point1.UnboundProject(wgLine);
                    var selfDirection = HitElem1.GetSelfDirection(RevitOrient.Front);
                    XYZ surveyDirection = HitElem1.GetSurveyDirection(Orient);
                    SingleOffset so
                        = new SingleOffset(HitElem1, absoluteUpPointPoint1, Height, Angle, surveyDirection, offset);

                    // Failures go to the catches below; the name set above stays even when one of
                    // them ends the commit.
                    so.Execute();
                }
            }
            catch (InvalidOperationException e) when (e.Message.OrdinalEquals("偏移/翻弯方向上没有障碍物"))
            {
                TaskDialog.Show(Locale.Application.AppName,
                                "偏移/翻弯方向上无障碍物，请检查翻弯方向，并确保障碍物不超过10倍偏移/翻弯高度。");
                return;
            }
            catch (InvalidOperationException e) when (e.Message.OrdinalEquals("翻弯尺寸不足，请尝试增加角度、距离，或减少高度。"))
            {
                TaskDialog.Show(Locale.Application.AppName, "翻弯尺寸不足，请尝试增加角度、距离，或减少高度。");
                return;
            }
            catch (MepCurveException)
            {
                // MepCurveException shows the same size message as the matching
                // InvalidOperationException.
                TaskDialog.Show(Locale.Application.AppName, "翻弯尺寸不足，请尝试增加角度、距离，或减少高度。");
                return;
            }
            catch (FailedInsertMepFittingException)
            {
                TaskDialog.Show(Locale.Application.AppName, "请检查布管系统配置");
                return;
            }
            catch (PointNotInCurveExcepion)
            {
                // PointNotInCurveExcepion ends the commit with no dialog. Exception types not
                // caught here leave Commit.
                return;
            }
            catch (MepCurveNotIsolateException)
            {
                TaskDialog.Show(Locale.Application.AppName, "不能平移要执行偏移的管线，请检查是否存在管网联动的情况。");
                return;
            }
        }
    }
}
