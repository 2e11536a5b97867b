/*
 * Code-behind for a dialog that closes with a true or false result from its OK and Cancel buttons.
 * It also sets a true result when a "CloseFamiliesWindow" message arrives through the default
 * messenger, and it unregisters from the messenger when it unloads.
 */
using GalaSoft.MvvmLight.Messaging;

using System.Runtime.CompilerServices;
using System.Windows;

namespace MainUi.Detection
{
    using Xceed.Wpf.Toolkit;
    using UiCommon;

    public partial class FamiliesWindow : NaiveWindowBase
    {
        public FamiliesWindow()
        {
            this.InitializeComponent();
            Messenger.Default.Register<object>(this, "CloseFamiliesWindow", this.CloseFamiliesWindow);
            this.Unloaded += this.FamiliesWindow_Unloaded;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void CloseFamiliesWindow(object obj)
        {
            // On a window shown with ShowDialog, setting DialogResult also closes it, so no Close
            // call is needed.
            this.DialogResult = true;
        }

        private void FamiliesWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister(this);
        }
    }
}
