/*
 * Lets the user pick one element that may sit either in the host document or inside a Revit link,
 * and switches between the two pick modes on the fly. Pick calls PickObject in a loop and passes
 * this object as its own selection filter. While the cursor moves, AllowElement sees when the
 * element under it belongs to the other mode and raises a switch signal through PickingTracker.
 * The resulting OperationCanceledException is caught in Pick, which flips IsPickingLinkElem and
 * restarts PickObject. ElemPredicates judge elements in both modes, while RefWrapPredicates are
 * used only when picking host elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Common;

namespace RevitCommon
{
    /// <summary>
    /// Acts as both the picker and the ISelectionFilter handed to PickObject, so the filter reads
    /// the same IsPickingLinkElem and timing fields that Pick updates.
    /// </summary>
    public class LinkElemPicker : ElemPickerBase, ISelectionFilter
    {
        public LinkElemPicker(UIDocument uidoc)
            : base(uidoc)
        {
            // Both predicate lists start empty, and an empty list accepts every element or
            // reference, so callers add conditions after construction.
            ElemPredicates = new List<Predicate<Element>>();
            RefWrapPredicates = new List<Predicate<RefWrap>>();

            Prompt = "请拾取一个宿主图元或链接图元";
        }

        /// <summary>
        /// 是否关心链接图元。ISelectionFilter在收到扫描信号时，
        /// 允许的图元种类不同可能导致Revit崩溃。
        /// </summary>
        public bool IsPickingLinkElem { get; private set; }

        /// <summary>
        /// 切换拾取状态时把这个时间设置为UtcNow，
        /// 如果扫描元素时发现时间过短，说明Revit重发了信号，
        /// 并不想取消操作。
        /// </summary>
        private DateTime _cancelCheckTime;
        private DateTime _trueCancelCheckTime;
        /// <summary>
        /// Minimum gap after a switch signal before AllowElement may raise another. An element
        /// scanned 300 ms after a signal is filtered normally with no switch check, while one
        /// scanned 600 ms after is checked again.
        /// </summary>
        private static readonly TimeSpan CancelCheckReadTime = TimeSpan.FromMilliseconds(500d);

        private DateTime _pickFinishTime;

        /// <summary>
        /// Returns true once a reference is picked and stored in PickedData. The loop repeats only
        /// after a mode switch or an overly quick cancellation, and a genuine cancellation leaves
        /// by rethrowing.
        /// </summary>
        protected override bool Pick()
        {
            while (true)
            {
                // Taken for each attempt, so a cancellation is measured against how long this
                // PickObject call actually ran.
                var pickStartTime = DateTime.UtcNow;
                try
                {
                    var objectType = IsPickingLinkElem ? ObjectType.LinkedElement : ObjectType.Element;
                    var prompt = string.IsNullOrWhiteSpace(Prompt)
                        ? IsPickingLinkElem
                            ? "Link - 正在拾取“链接实例”中的图元"
                            : "Host - 正在拾取“宿主文档”中的图元"
                        : Prompt;
                    // AllowElement rejects everything while this flag is false, so it must be set
                    // before PickObject. The finally block clears it after every attempt, whether
                    // that attempt picks, switches or throws.
                    PickingTracker.IsPicking = true;
                    var reference1 = UiDoc.Selection.PickObject(objectType, this, prompt);
                    PickedData.Initiate(Doc, new[] { reference1 });
                    return true;
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    Common.DiagnosticUtils.PickerWriteLine("捕获OperationCanceledException异常，CancelStatus == " +
                                                 PickingTracker.CancelStatus);
                    // A cancellation caused by the filter's own switch signal. The status is reset
                    // so the next cancellation is not taken for another switch, then the mode is
                    // inverted and PickObject is called again.
                    if (PickingTracker.CancelStatus == PickerCancelStatus.SwitchHostLink)
                    {
                        PickingTracker.CancelStatus = PickerCancelStatus.None;
                        IsPickingLinkElem = !IsPickingLinkElem;
                        _trueCancelCheckTime = DateTime.UtcNow;
                        Common.DiagnosticUtils.PickerWriteLine(GetType().Name + " 收到 SwitchHostLink 信号。");
                        continue;
                    }
                    else if (DateTime.UtcNow - pickStartTime < RapidCancelDelay)
                    {
                        Common.DiagnosticUtils.PickerWriteLine(GetType().Name + " 收到 ESC 信号，状态标志位：" + PickingTracker.CancelStatus + "，与上次中断时间间隔太短");
                        continue;
                    }
                    else
                    {
                        Common.DiagnosticUtils.PickerWriteLine(GetType().Name + " 收到 ESC 信号，状态标志位：" + PickingTracker.CancelStatus);
                        // Any other cancellation is the user's Esc and propagates to the caller
                        // unchanged.
                        throw;
                    }
                }
                finally
                {
                    PickingTracker.IsPicking = false;
                }
            }
        }

        /// <summary>
        /// 扫描图元阶段执行的判据，如果扫描到的图元与实际想要拾取的图元种类不同，
        /// 则发出切换信号。
        /// </summary>
        public ICollection<Predicate<Element>> ElemPredicates { get; }

        public ICollection<Predicate<RefWrap>> RefWrapPredicates { get; }

        /// <summary>
        /// 扫描图元阶段使用的判据
        /// </summary>
        private bool ElemPredicate(Element a)
        {
            if (ElemPredicates != null && ElemPredicates.Count > 0)
            {
                // Null entries are skipped, and a single failing predicate is enough to reject, so
                // the list acts as a logical AND.
                if (ElemPredicates.Any(p => p != null && !p(a)))
                {
                    Common.DiagnosticUtils.FilterWriteLine("ElemPredicates false, " + a.ToString2());
                    return false;
                }
                else
                {
                    Common.DiagnosticUtils.FilterWriteLine("ElemPredicates true，" + a.ToString2());
                    return true;
                }
            }
            Common.DiagnosticUtils.FilterWriteLine("ElemPredicates null or empty，" + a.ToString2());
            return true;
        }

        /// <summary>
        /// 选择过滤器用于扫描元素，阶段名称为<see cref="Autodesk.Revit.UI.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType, Autodesk.Revit.UI.Selection.ISelectionFilter)" />。
        /// </summary>
        bool ISelectionFilter.AllowElement(Element elem)
        {
            // Outside an active PickObject call from Pick, every element is rejected.
            if (!PickingTracker.IsPicking)
            {
                Common.DiagnosticUtils.PickerWriteLine("PickingTracker.IsPicking == false，提前退出");
                return false;
            }

            // Time since the last switch signal. _cancelCheckTime starts at DateTime.MinValue, so
            // the first scan always exceeds the 500 ms window.
            var dTick = DateTime.UtcNow - _cancelCheckTime;
            try
            {
                bool switchSig = false;
                if (dTick > CancelCheckReadTime)
                {
                    if (IsPickingLinkElem)
                    {
                        // In link mode, a host element that passes ElemPredicates shows the user
                        // is aiming at the host, so a switch is requested. Host elements that fail
                        // the predicates trigger no switch and are rejected further down.
                        if (!(elem is RevitLinkInstance))
                        {
                            if (ElemPredicate(elem))
                            {
                                Common.DiagnosticUtils.PickerWriteLine("正在拾取链接图元，但是鼠标扫过了允许的宿主图元");
                                switchSig = true;
                            }
                        }
                    }
                    else
                    {
                        // In host mode, any link instance under the cursor requests a switch,
                        // regardless of the predicates.
                        if (elem is RevitLinkInstance)
                        {
                            Common.DiagnosticUtils.PickerWriteLine("正在拾取宿主图元，但是鼠标扫过了链接实例");
                            switchSig = true;
                        }
                    }
                }
                if (switchSig)
                {
                    // 发送信号中断
                    Common.DiagnosticUtils.PickerWriteLine("发送 SwitchHostLink 信号");
                    // The time returned by SwitchHostLink starts the next 500 ms window, and the
                    // element is rejected for this scan.
                    _cancelCheckTime = PickingTracker.SwitchHostLink();
                    return false;
                }
            }
            catch (Exception e)
            {
                Common.DiagnosticUtils.PickerWriteLine("AllowElement计算切换判据时引发异常：" + Common.DiagnosticUtils.GetExceptionMessage(e));
                throw;
            }

            try
            {
                // In link mode the link instance itself is always accepted, and the element inside
                // it is judged in AllowReference. Every other element, in either mode, must
                // satisfy ElemPredicates.
                if (IsPickingLinkElem)
                {
                    if (elem is RevitLinkInstance)
                    {
                        return true;
                    }
                    else
                    {
                        return ElemPredicate(elem);
                    }
                }
                else
                {
                    return ElemPredicate(elem);
                }
            }
            catch (Exception e)
            {
                Common.DiagnosticUtils.FilterWriteLine("AllowElement引发异常：" + Common.DiagnosticUtils.GetExceptionMessage(e));
                throw;
            }
        }

        bool ISelectionFilter.AllowReference(Reference reference, XYZ position)
        {
            try
            {
                // In link mode the reference resolves in the host document to the
                // RevitLinkInstance. Its LinkedElementId then finds the actual element in the link
                // document, and ElemPredicates judge that element.
                if (IsPickingLinkElem)
                {
                    var elem = Doc.GetElement(reference);
                    if (elem is RevitLinkInstance linked)
                    {
                        var doc = linked.GetLinkDocument();
                        var elemLinked = doc.GetElement(reference.LinkedElementId);
                        return ElemPredicate(elemLinked);
                    }
                    else
                    {
                        Common.DiagnosticUtils.FilterWriteLine("正在拾取链接图元，但是AllowReference接收到的图元不是 LinkInstance。");
                        return false;
                    }
                }
                else
                {
                    // In host mode only RefWrapPredicates apply, with the same rules as
                    // ElemPredicates: null entries are skipped, any false rejects, and an empty
                    // list accepts.
                    if (RefWrapPredicates != null && RefWrapPredicates.Count > 0)
                    {
                        var refWrap = new RefWrap(Doc, reference);
                        if (RefWrapPredicates.Any(p => p != null && !p(refWrap)))
                        {
                            Common.DiagnosticUtils.FilterWriteLine("RefWrapPredicates false");
                            return false;
                        }
                        else
                        {
                            Common.DiagnosticUtils.FilterWriteLine("RefWrapPredicates true");
                            return true;
                        }
                    }
                    Common.DiagnosticUtils.FilterWriteLine("RefWrapPredicates null or empty。");
                    return true;
                }
            }
            catch (Exception e)
            {
                Common.DiagnosticUtils.FilterWriteLine("AllowReference引发异常：" + Common.DiagnosticUtils.GetExceptionMessage(e));
                throw;
            }
        }
    }
}
