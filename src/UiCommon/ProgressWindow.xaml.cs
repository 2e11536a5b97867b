/*
 * A progress dialog that shows a progress bar, a whole-number percentage, a speed text and the
 * time elapsed since it loaded, refreshed by a one-second timer. The Cancel button is visible only
 * when cancelling is allowed. Clicking it stops the timer and raises Canceled, and the window
 * closes only if a handler is attached. Alt+F4 is swallowed and the system menu is hidden.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Input;

namespace UiCommon
{
    /// <summary>
    /// ProgressWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressWindow : Window
    {
        DispatcherTimer mTimer;

        /// <summary>
        /// Set when the window loads, and the elapsed time is measured from it.
        /// </summary>
        DateTime mTime;

        public ProgressWindow(string title, bool canCancel, bool isIndeterminate)
        {
            InitializeComponent();
            Title = title;
            btnCancel.Visibility = canCancel ? Visibility.Visible : Visibility.Collapsed;
            progressBar.IsIndeterminate = isIndeterminate;
            // An indeterminate bar has no meaningful percentage, so its text row is hidden.
            dockProgressText.Visibility = progressBar.IsIndeterminate ? Visibility.Collapsed : Visibility.Visible;
            ShowProgressText();
        }

        public event EventHandler Canceled;

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            OnCanceled(EventArgs.Empty);
        }

        protected virtual void OnCanceled(EventArgs e)
        {
            mTimer.Stop();
            EventHandler canceled = Canceled;
            if (canceled != null)
            {
                canceled(this, e);
                // Close is only reached when a handler was attached, so with no subscribers the
                // window stays open after a cancel.
                Close();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            UiUtil.HideSystemMenu(this);
            mTimer = new DispatcherTimer();
            mTimer.Tick += OnTick;
            mTimer.Interval = new TimeSpan(0, 0, 1);
            mTimer.Start();
            mTime = DateTime.Now;
            ShowTime();
        }

        private void OnTick(object sender, EventArgs e)
        {
            ShowTime();
        }

        private void ShowTime()
        {
            TimeSpan timeSpan = DateTime.Now - mTime;
            // Only hours, minutes and seconds are shown, so 25 hours of running reads 01 : 00 :
            // 00.
            tbTime.Text = $"{timeSpan.Hours,2:00} : {timeSpan.Minutes,2:00} : {timeSpan.Seconds,2:00}";
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Alt+F4 arrives as Key.System with SystemKey F4, and marking it handled stops the
            // window from closing.
            if (e.Key == Key.System && e.SystemKey == Key.F4) e.Handled = true;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            mTimer?.Stop();
        }

        /// <summary>
        /// 获取是否有明确进度条。
        /// IsIndeterminate 代表没有明确进度条。
        /// </summary>
        public bool IsIndeterminate => progressBar.IsIndeterminate;

        public void SetRange(double minimum, double maximum)
        {
            // The percentage text is not refreshed here, and the next SetValue updates it.
            progressBar.Minimum = minimum;
            progressBar.Maximum = maximum;
        }

        public void SetValue(double value)
        {
            progressBar.Value = value;
            ShowProgressText();
        }

        private void ShowProgressText()
        {
            // Minimum is ignored, and the cast truncates, so a Value of 0.999 with a Maximum of 1
            // shows 99%.
            int percents = (int)(progressBar.Value * 100 / progressBar.Maximum);
            tbProgress.Text = $"{percents+""}%";
        }

        public void SetSpeed(string text)
        {
            tbSpeed.Text = text;
        }
    }

}
