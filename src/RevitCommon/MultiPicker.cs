/*
 * Runs a multi-element pick that can be paused and resumed. References that PickingTracker holds
 * from an earlier paused pick are preselected. If the pick ends while IsMultiPausing is set, the
 * chosen references are stored back and false is returned; otherwise the tracker's stored
 * references are taken again and discarded, and PickedData is filled.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using static Common.DiagnosticUtils;

namespace RevitCommon
{
    /// <summary>
    /// 拾取器
    /// </summary>
    public sealed class MultiPicker : MultiPickerBase
    {

        #region Ctors

        /// <summary>
        /// 默认构造函数
        /// </summary>
        /// <param name="uiDoc"></param>
        public MultiPicker(UIDocument uiDoc)
            : base(uiDoc)
        {

        }

        #endregion


        protected override bool Pick()
        {
            try
            {
                SubscribeHook();
                //若上次跳出循环使用的是SwitchHostLink
                //则重拾时要先拾取PickingTracker内部PreSelected存放的图元
                //（这里特指HostElement）
                PrePicked.Clear();
                // PrePicked is cleared first so references from an earlier call are not
                // preselected again.
                PrePicked.AddRange(PickingTracker.GetThenClearPreSelected());
                IList<Reference> preSelectedRefs = UiDoc.Selection.PickObjects(
                    PickObjType, Filter, Prompt,
                    PrePicked);
                //如果按 中键 暂停多选
                if (PickingTracker.IsMultiPausing)
                {
                    //将已经选到的Reference保存起来
                    PickingTracker.SetPreSelected(preSelectedRefs);
                    //return false
                    //返回值提供给外部函数
                    return false;
                }
                else
                {
                    // Called only for its clearing effect; the returned references are discarded.
                    PickingTracker.GetThenClearPreSelected();
                }
                PickedData.Initiate(Doc, preSelectedRefs);

                return true;
            }
            catch (StackOverflowException e)
            {
                PickerWriteLine(GetExceptionMessage(e));
                return false;
            }
            finally
            {
                UnsubscribeHook();
                // Resetting the pause flag here makes each call start unpaused, whichever way the
                // previous one ended.
                PickingTracker.IsMultiPausing = false;
            }

        }

    }
}
