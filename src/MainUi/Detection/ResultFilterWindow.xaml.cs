/*
 * Code-behind for the result filter dialog. OK sets DialogResult to true and Cancel sets it to
 * false. For a window shown with ShowDialog, this closes it and returns that value to the caller.
 */
using System.Windows;
using Common;
using UiCommon;

namespace MainUi.Detection
{
    /// <summary>
    ///     ResultFilterWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ResultFilterWindow : NaiveWindowBase
    {
        public ResultFilterWindow()
        {
            InitializeComponent();
        }

        private void xButtonOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void xButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
