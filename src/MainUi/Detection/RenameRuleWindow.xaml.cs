/*
 * Code-behind for the rename dialog that only manages keyboard focus in the name text box. All
 * renaming logic lives in the view model.
 */
using System.Windows;
using System.Windows.Input;
namespace MainUi.Detection
{
    public partial class RenameRuleWindow : UiCommon.NaiveWindowBase
    {
        public RenameRuleWindow()
        {
            this.InitializeComponent();
        }

        private void TextBox_ReName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                tbRuleName.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Selecting before focusing highlights the whole current name, so typing immediately
            // replaces it.
            tbRuleName.SelectAll();
            tbRuleName.Focus();
        }
    }
}
