/*
 * Code-behind for a control with a family list and a symbol list. A double click on either list
 * sends a "CloseFamiliesWindow" message with a null payload through the MVVM Light default
 * messenger, but only when the click hits an element and both lists have a selection.
 */
using GalaSoft.MvvmLight.Messaging;
using UiCommon;
using System.Windows.Controls;
using System.Windows.Input;

namespace MainUi.Detection
{
    /// <summary>
    /// FamiliesCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class FamiliesCtrl : UserControl
    {
        public FamiliesCtrl()
        {
            InitializeComponent();
        }

        private void lstFamily_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListBox_MouseDoubleClick(sender, e);
        }

        private void lstSymbol_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListBox_MouseDoubleClick(sender, e);
        }

        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            var cPoint = e.GetPosition(sender as ListBox);
            // A double click that hits no element returns without doing anything.
            object o = listBox.GetElementFromPoint(cPoint);
            if (o == null)
            {
                return;
            }
            // Both a family and a symbol must be selected before the close message is sent.
            if (lstFamily.SelectedItem == null || lstSymbol.SelectedItem == null)
            {
                return;
            }
            Messenger.Default.Send<object>(null, "CloseFamiliesWindow");
        }
    }
}
