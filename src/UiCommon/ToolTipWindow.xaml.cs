/*
 * SetText replaces the window's DataContext with the given string, for bound elements to display.
 */
using System.Windows;

namespace UiCommon
{
    /// <summary>
    /// ToolTipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ToolTipWindow : Window
    {
        public ToolTipWindow()
        {
            InitializeComponent();
        }

        public void SetText(string text)
        {
            this.DataContext = text;
        }
    }
}
