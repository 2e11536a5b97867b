/*
 * Code-behind for a dialog whose OK button closes it with a true result.
 */
using System.Windows;

namespace MainUi.Detection
{
    /// <summary>
    /// ExportWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ExportWindow : Window
    {
        public ExportWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting DialogResult closes a window shown with ShowDialog.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
