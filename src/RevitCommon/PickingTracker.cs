/*
 * Holds picking state shared through static members: whether a pick is running, why it is being
 * interrupted, when the last Esc was sent, a one-shot pause flag and a list of pre-selected
 * references. Each public interrupt method acts only while IsPicking is true. It first records a
 * PickerCancelStatus, then calls Workspace.RevitWindow.SendEsc() and stores the returned time in
 * LastEscUtcTime, so whoever reads the state after the Esc finds the reason already set.
 * PauseMultiPicking instead raises the pause flag and calls FinishMultiSelect. Pre-selected
 * references are handed over once: they are set, then read and cleared in one call.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace RevitCommon
{
    /// <summary>
    /// 静态类，用于追踪和实现取消当前正在进行的图元拾取，
    /// 重新激活拾取时使用的 UI 线程
    /// </summary>
    public static class PickingTracker
    {
        /// <summary>
        /// 若为 true，表示当前正在拾取
        /// </summary>
        public static bool IsPicking { get; internal set; }

        /// <summary>
        /// Backing field for IsMultiPausing; it is only touched through that property.
        /// </summary>
        static bool pauseRequested;

        /// <summary>
        /// 标记为 true，表明请求暂停拾取过程，对于 SinglePicker 不起作用
        /// </summary>
        internal static bool IsMultiPausing
        {
            get
            {
                // The getter consumes the request: the first read returns true and resets the
                // flag, so a second read returns false unless another pause is requested.
                var requested = pauseRequested;
                pauseRequested = false;
                return requested;
            }
            set => pauseRequested = value;
        }

        /// <summary>
        /// Buffer shared by SetPreSelected and GetThenClearPreSelected; each call of either one
        /// leaves it replaced or emptied.
        /// </summary>
        static List<Reference> preSelected = new List<Reference>();

        /// <summary>
        /// 拾取器取消、中断时的取消情况
        /// </summary>
        internal static PickerCancelStatus CancelStatus { get; set; } = PickerCancelStatus.None;

        /// <summary>
        /// 上一个发送的 Esc 的 UTC 时刻
        /// </summary>
        internal static DateTime LastEscUtcTime { get; private set; } = DateTime.UtcNow;

        internal static void SetPreSelected(IEnumerable<Reference> pre)
        {
            // Replaces the contents rather than appending; a null argument simply leaves the list
            // empty.
            preSelected.Clear(); if (pre != null) preSelected.AddRange(pre);
        }

        internal static ReadOnlyCollection<Reference> GetThenClearPreSelected()
        {
            // Copies before clearing, so the returned read-only collection keeps the references
            // after the shared list is emptied.
            var r = preSelected.ToList().AsReadOnly();
            preSelected.Clear();
            return r;
        }

        /// <summary>
        /// 主要为了快速跳过图元选择时的绘制失败异常
        /// </summary>
        public static void ContinuePicking()
        {
            // When no pick is running nothing happens, and CancelStatus and LastEscUtcTime keep
            // their earlier values.
            if (IsPicking)
            {
                CancelStatus = PickerCancelStatus.Continue;
                LastEscUtcTime = Workspace.RevitWindow.SendEsc();
            }
        }

        public static void CancelPickingAndUndo()
        {
            if (IsPicking)
            {
                CancelStatus = PickerCancelStatus.Undoing;
                LastEscUtcTime = Workspace.RevitWindow.SendEsc();
            }
        }

        public static void CancelPickingAndRedo()
        {
            if (IsPicking)
            {
                CancelStatus = PickerCancelStatus.Redoing;
                LastEscUtcTime = Workspace.RevitWindow.SendEsc();
            }
        }

        public static void AbortPicking()
        {
            if (IsPicking)
            {
                CancelStatus = PickerCancelStatus.AbortPicking;
                LastEscUtcTime = Workspace.RevitWindow.SendEsc();
            }
        }

        public static void AbortOperation()
        {
            if (IsPicking)
            {
                CancelStatus = PickerCancelStatus.AbortOperation;
                LastEscUtcTime = Workspace.RevitWindow.SendEsc();
            }
        }

        public static void SimpleEsc()
        {
            if (IsPicking)
            {
                // Sends a plain Esc, resetting the status to None so no earlier interrupt reason
                // is carried over.
                CancelStatus = PickerCancelStatus.None;
                LastEscUtcTime = Workspace.RevitWindow.SendEsc();
            }
        }

        /// <summary>
        /// 只暂停当前的多选，不结束拾取过程
        /// </summary>
        public static void PauseMultiPicking()
        {
            if (IsPicking)
            {
                IsMultiPausing = true;
                // Leaves CancelStatus unchanged and ends the multi-selection with
                // FinishMultiSelect instead of Esc; the time returned by that call is still stored
                // as LastEscUtcTime.
                LastEscUtcTime = Workspace.RevitWindow.FinishMultiSelect();
            }
        }

        public static DateTime SwitchHostLink()
        {
            if (IsPicking)
            {
                CancelStatus = PickerCancelStatus.SwitchHostLink;
                LastEscUtcTime = Workspace.RevitWindow.SendEsc();
            }
            // Returned even when not picking; it is then the previous Esc time, or the time the
            // type was initialised if no Esc was ever sent.
            return LastEscUtcTime;
        }
    }
}
