/*
 * Code-behind for the saddle bend dimension window. It blocks arrow-key navigation in the angle
 * preset combo box and opens the help dialog modally.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UiCommon;
using System.Windows.Input;
using System.Windows;

namespace MainUi.OffsetSaddleBend
{
    /// <summary>
    /// SaddleBendDimensionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SaddleBendDimensionWindow : UniqueWindow
    {
        public SaddleBendDimensionWindow()
        {
            InitializeComponent();
        }

        private void ComboBoxAnglePresets_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking arrow keys handled in the preview phase keeps the combo box from changing
            // the selected preset on those keys.
            if(e.Key == Key.Up || e.Key == Key.Down
               || e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = true;
            }
        }

        private void HelpButton_OnClick(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the help window closes itself.
            var w = new SBDimDescriptionWindow();
            w.ShowDialog();
        }
    }
}
