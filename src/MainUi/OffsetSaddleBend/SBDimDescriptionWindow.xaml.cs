/*
 * A help dialog whose only behaviour is closing itself when its click handler runs; the saddle
 * bend dimension window opens it modally.
 */
using System.Windows;
using Common;

namespace MainUi.OffsetSaddleBend
{
    /// <summary>
    /// SBDimDescriptionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SBDimDescriptionWindow : UiCommon.NaiveWindowBase
    {
        public SBDimDescriptionWindow()
        {
            this.InitializeComponent();
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {

            this.Close();
        }
    }
}
