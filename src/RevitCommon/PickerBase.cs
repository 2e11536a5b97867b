/*
 * Runs one pick session per picker object and turns its outcome into a PickerResult. Execute
 * refuses to start while the shared PickingTracker reports another pick in progress, or after this
 * object has already run once. It then calls the subclass Pick inside a retry loop for exceptions
 * that arrive almost at once. Cancellation is read from PickingTracker.CancelStatus, which is set
 * by other code during the pick, and mapped to aborted, continued, undo, redo or plain cancelled
 * results. Remaining Revit errors give Failed, and any other exception is wrapped in
 * CannotPickException.
 */
using System;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace RevitCommon
{
    /// <summary>
    /// 拾取员基类
    /// </summary>
    public abstract class PickerBase
    {
        protected string CLASS_NAME { get; }
        /// <summary>
        /// Cleared in Execute's finally, so each instance completes Execute at most once and later
        /// calls return Failed.
        /// </summary>
        protected bool IsAlive { get; set; } = true;
        protected UIDocument UiDoc { get; }
        protected Document Doc { get; }
        /// <summary>
        /// 提示信息。不同类型的拾取员可能会用到此属性。
        /// </summary>
        public string Prompt { get; set; }
        public object Tag { get; set; }

        /// <summary>
        /// 能够让内外层 do while 语句重复执行的操作，最大时长。
        /// </summary>
        protected TimeSpan RapidCancelDelay { get; } = TimeSpan.FromMilliseconds(160);

        protected PickerBase(UIDocument uiDoc)
        {
            uiDoc.AssertValidUiDocument();
            this.UiDoc = uiDoc;
            this.Doc = uiDoc.Document;
            // Prefix for diagnostic lines; the UTC creation time separates log lines from
            // different instances of the same class.
            this.CLASS_NAME = "[" + this.GetType().Name + "-" + DateTime.UtcNow + "]";
        }

        public virtual PickerResult Execute() {
            ///不允许同时进行两个类的拾取操作
            if (PickingTracker.IsPicking) {
                return PickerResult.Failed;
            }
            if (IsAlive==false) {
                return PickerResult.Failed;
            }
            try {
                try {
                    // A failure to bring the Revit window forward is ignored and picking still
                    // proceeds.
                    Workspace.RevitWindow.SetForeground();
                } catch {
                    ;
                }
                DateTime outerStartTime = DateTime.UtcNow;
                while (true) {
                    DateTime innerDoWhileStartTime = DateTime.UtcNow;
                    try {
                        // Set again on every attempt because the inner finally clears it after
                        // each try, including the retried ones.
                        PickingTracker.IsPicking = true;
                        PickingTracker.CancelStatus = PickerCancelStatus.None;
                        Common.DiagnosticUtils.PickerWriteLine(CLASS_NAME + ".Execute() 开始调用 Pick() 方法");
                        bool pickResult = Pick();
                        return pickResult ? PickerResult.Finished : PickerResult.MultiPickingPaused;
                    }
                    catch (Exception ex) {
                        // An exception within 160 ms of starting is treated as a pick that failed
                        // to start and is retried while all attempts together stay within that
                        // span. It is not taken as a user action. Other exceptions go to the
                        // outer handlers.
                        if (DateTime.UtcNow - innerDoWhileStartTime < RapidCancelDelay
                            && DateTime.UtcNow - outerStartTime < RapidCancelDelay) {
                            Common.DiagnosticUtils.PickerWriteLine(CLASS_NAME + "内层 do while 刚刚开启拾取操作就引发异常: " + Common.DiagnosticUtils.GetExceptionMessage(ex) + "继续重启拾取。");
                            continue;
                        }
                        // Example: an attempt that throws 40 ms after starting is retried; one
                        // that throws at 170 ms after the first start is rethrown even if its own
                        // attempt was short.
                        throw;
                    }
                    finally {
                        PickingTracker.IsPicking = false;
                    }
                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException) {
                // CancelStatus was reset to None when the attempt started, so any other value was
                // set during the pick; None or an unlisted value yields Cancelled.
                switch (PickingTracker.CancelStatus) {
                    case PickerCancelStatus.AbortOperation:
                        return PickerResult.OperationAborted;
                    case PickerCancelStatus.AbortPicking:
                        return PickerResult.PickingAborted;
                    case PickerCancelStatus.Continue:
                        return PickerResult.Continued;
                    case PickerCancelStatus.Undoing:
                        // The undo call's result is not awaited; Undoing is returned straight
                        // away.
                        Workspace.RevitWindow.UndoSingleAsync();
                        return PickerResult.Undoing;
                    case PickerCancelStatus.Redoing:
                        Workspace.RevitWindow.RedoSingleAsync();
                        return PickerResult.Redoing;
                    default:
                        return PickerResult.Cancelled;
                }
            }
            //捕获直接拾取界面操作不当时抛出的异常
            catch (InternalException e) when (e.Message.Contains("managed exception was thrown by Revit")) {
                // Uses the same mapping as for OperationCanceledException, but only when the
                // InternalException message contains that text; other InternalExceptions go to the
                // general handler.
                Common.DiagnosticUtils.PickerWriteLine(CLASS_NAME + "外层捕获<InternalException>，CancelStatus == " + PickingTracker.CancelStatus);
                switch (PickingTracker.CancelStatus) {
                    case PickerCancelStatus.AbortOperation:
                        return PickerResult.OperationAborted;
                    case PickerCancelStatus.AbortPicking:
                        return PickerResult.PickingAborted;
                    case PickerCancelStatus.Continue:
                        return PickerResult.Continued;
                    case PickerCancelStatus.Undoing:
                        Workspace.RevitWindow.UndoSingleAsync();
                        return PickerResult.Undoing;
                    case PickerCancelStatus.Redoing:
                        Workspace.RevitWindow.RedoSingleAsync();
                        return PickerResult.Redoing;
                    default:
                        return PickerResult.Cancelled;
                }
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException e) {
                Common.DiagnosticUtils.PickerWriteLine( Common.DiagnosticUtils.GetExceptionMessage(e));
                return PickerResult.Failed;
            }
            catch (StackOverflowException e) {
                Common.DiagnosticUtils.PickerWriteLine( Common.DiagnosticUtils.GetExceptionMessage(e));
                return PickerResult.Failed;
            }
            catch (Exception e) {
                Common.DiagnosticUtils.PickerWriteLine(CLASS_NAME + Common.DiagnosticUtils.GetExceptionMessage(e));
                // Logged with the class prefix, then rethrown wrapped so callers get one exception
                // type for unexpected failures.
                throw new CannotPickException(e);
            }
            finally {
                PickingTracker.IsPicking = false;
                PickingTracker.CancelStatus = PickerCancelStatus.None;
                // Runs on every exit from the try block; the two early Failed returns above skip
                // it, so a refused call leaves the tracker and IsAlive as they were.
                IsAlive = false;
            }
        }

        /// <summary>
        /// 执行拾取操作的主要函数
        /// </summary>
        /// <returns>如果用户完成拾取，请返回 true；如果用户暂停或继续拾取，请返回 false。</returns>
        protected abstract bool Pick();
    }
}
