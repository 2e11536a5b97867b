/*
 * Code-behind for the new-rule dialog; on load it selects all the text in the rule-name box and
 * focuses it, so typing replaces whatever text is there.
 */
using System.Windows;
using System.Windows.Controls;
using UiCommon;

namespace MainUi.Detection
{
    /// <summary>
    /// Logique d'interaction pour NewRuleWindow.xaml
    /// </summary>
    public partial class NewRuleWindow : NaiveWindowBase
    {
        public NewRuleWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtRuleName.SelectAll();
            this.txtRuleName.Focus();
        }
    }
}
