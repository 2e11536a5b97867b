/*
 * A plain description dialog whose only logic is closing itself when its OK button is clicked.
 */
using System.Windows;
using UiCommon;

namespace MainUi.OffsetSaddleBend
{
    /// <summary>
    /// ODimDescriptionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ODimDescriptionWindow : NaiveWindowBase
    {
        public ODimDescriptionWindow()
        {
            InitializeComponent();

        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
