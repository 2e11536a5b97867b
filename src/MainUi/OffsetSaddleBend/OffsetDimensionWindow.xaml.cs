/*
 * Code-behind for the offset-dimension window. Apart from InitializeComponent, it blocks arrow
 * keys in the angle preset combo box and opens a description window from a hyperlink.
 */
using Common;
using RevitCommon;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UiCommon;

namespace MainUi.OffsetSaddleBend
{
    public partial class OffsetDimensionWindow : UniqueWindow
    {
        public OffsetDimensionWindow()
        {
            InitializeComponent();
        }

        private void ComboBoxAnglePresetsPreviewKeyDownEventHandler(object sender, KeyEventArgs preEvent)
        {
            // Arrow keys are marked handled in the preview phase, so the combo box never sees them
            // and cannot change its selection with them.
            if (preEvent.Key == Key.Up || preEvent.Key == Key.Down || preEvent.Key == Key.Left || preEvent.Key == Key.Right)
            {
                preEvent.Handled = true;
            }
        }

        private void HyperlinkDescriptionClick(object sender, RoutedEventArgs e)
        {
            ODimDescriptionWindow w = new ODimDescriptionWindow();
            // ShowDialog blocks until the description window closes.
            w.ShowDialog();
        }
    }
}
