/*
 * Holds a single process-wide progress window and forwards range, value and speed updates to it
 * through the window's Dispatcher, so other threads can report progress. Create must run before
 * Show or the setters, which do nothing while no window exists. Close resets every field so that
 * Create can be called again. When cancelling is allowed, the window's cancel raises OnCanceled,
 * which cancels the token and raises the static Canceled event one time.
 */
using System;
using System.Threading;
using static RevitCommon.Workspace;
using Application = System.Windows.Application;

namespace UiCommon
{
    public static class ProgressManager
    {
        /// <summary>
        /// True only between a Create with canCancel and either a cancel or Close.
        /// </summary>
        private static bool mCanCancel;

        public static CancellationTokenSource CancellationTokenSource { get; private set; }
        public static ProgressWindow ProgressWindow { get; private set; }

        public static event EventHandler Canceled;

        public static bool IsValid => ProgressWindow != null;

        public static bool CanCancel()
        {
            return IsValid && mCanCancel;
        }

        public static void Show()
        {
            // ShowDialog blocks the caller until the window closes.
            ProgressWindow?.ShowDialog();
        }

        private static void OnCanceled(object sender, EventArgs e)
        {
            CancellationTokenSource?.Cancel();
            Canceled?.Invoke(sender, e);
            // Handlers are dropped after one raise, so they are not called again for a later
            // window.
            Canceled = null;
            mCanCancel = false;
        }

        public static void SetRange(double minimum, double maximum)
        {
            // Dispatcher.Invoke runs the update synchronously on the window's thread and waits for
            // it to finish.
            ProgressWindow?.Dispatcher?.Invoke(new Action(() => ProgressWindow.SetRange(minimum, maximum)), null);
        }

        public static void SetValue(double value)
        {
            ProgressWindow?.Dispatcher?.Invoke(new Action(() => ProgressWindow.SetValue(value)), null);
        }

        public static void SetSpeed(string text)
        {
            ProgressWindow?.Dispatcher?.Invoke(new Action(() => ProgressWindow.SetSpeed(text)), null);
        }

        public static void Create(string title, bool canCancel, bool IsIndeterminate)
        {
            // Only one window may exist at a time, so Close must come before the next Create.
            if (ProgressWindow != null)
                throw new InvalidOperationException("进度窗口已经存在，无法创建。");

            ProgressWindow = new ProgressWindow(title, canCancel, IsIndeterminate);
            RevitWindow.SetWpfOwner(ProgressWindow);
            // With the default range of 0 to 1, a value of 0.25 shows as 25%.
            ProgressWindow.SetRange(0, 1);
            if (canCancel)
            {
                ProgressWindow.Canceled += OnCanceled;
                CancellationTokenSource = new CancellationTokenSource();
                mCanCancel = true;
            }
        }

        public static void Close()
        {
            Canceled = null;
            mCanCancel = false;
            CancellationTokenSource?.Dispose();
            CancellationTokenSource = null;
            // The window is closed on its own dispatcher thread, and then the property is cleared
            // so that IsValid becomes false.
            ProgressWindow?.Dispatcher?.Invoke(new Action(ProgressWindow.Close), null);
            ProgressWindow = null;
        }
    }

}
