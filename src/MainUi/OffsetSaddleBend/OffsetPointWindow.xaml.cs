/*
 * Code-behind for the offset-point window. Apart from InitializeComponent, it only marks arrow
 * keys as handled in the angle preset combo box's preview phase, so those keys never change its
 * selection.
 */
using RevitCommon;
using System.Windows;
using System.Windows.Input;
using UiCommon;

namespace MainUi.OffsetSaddleBend
{
    public partial class OffsetPointWindow : UniqueWindow
    {
        public OffsetPointWindow()
        {
            InitializeComponent();
        }

        private void ComboBoxAnglePresetsPreviewKeyDownEventHandler(object sender, KeyEventArgs preEvent)
        {
            if (preEvent.Key == Key.Up || preEvent.Key == Key.Down || preEvent.Key == Key.Left || preEvent.Key == Key.Right)
            {
                preEvent.Handled = true;
            }
        }
    }
}
