/*
 * Restricts a text box to non-negative numbers up to 9999999 by forwarding every event to
 * SoldarixTextBoxStyle's static handlers with IsUDouble as the predicate, so typing, pasting and
 * Return all judge text by the same rule.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MainUi.Theme
{
    /// <summary>
    /// Interaction logic for SoldarixUDoubleTextBoxStyle.xaml
    /// </summary>
    public partial class SoldarixUDoubleTextBoxStyle : ResourceDictionary
    {
        public SoldarixUDoubleTextBoxStyle()
        {
            InitializeComponent();
        }
        protected virtual void ThisMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SoldarixTextBoxStyle.StaticMouseDoubleClick(sender, e);
        }
        protected virtual void ThisPreviewKeyDown(object sender, KeyEventArgs e)
        {
            SoldarixTextBoxStyle.StaticPreviewKeyDown(sender, e);
        }
        protected virtual void ThisPreviewKeyUp(object sender, KeyEventArgs e)
        {
            SoldarixTextBoxStyle.StaticPreviewKeyUp(sender, e);
        }
        protected virtual void ThisKeyUp(object sender, KeyEventArgs e)
        {
            // Return on a lone "-" still turns it into "0", which IsUDouble accepts.
            SoldarixTextBoxStyle.StaticKeyUp(sender, e, IsUDouble);
        }
        protected virtual void ThisPreviewTextChanged(object sender, TextChangedEventArgs e)
        {
            SoldarixTextBoxStyle.StaticPreviewTextChanged(sender, e);
        }
        protected virtual void ThisPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each keystroke must leave text that IsUDouble accepts, apart from a lone "-", so "-"
            // can be typed but "-4" cannot.
            SoldarixTextBoxStyle.StaticPreviewTextInput(sender, e, IsUDouble);
        }
        protected virtual void ThisPasting(object sender, DataObjectPastingEventArgs e)
        {
            SoldarixTextBoxStyle.StaticPasting(sender, e, IsUDouble);
        }

        /// <summary>
        /// Accepts 0 to 9999999 inclusive; blank or unparseable text gives false.
        /// </summary>
        private static bool IsUDouble(string a)
        {
            if (string.IsNullOrWhiteSpace(a)) return false;
            if (!double.TryParse(a, out double res)) return false;
            if (res < 0) return false;
            if (res > 9999999) return false;
            return true;
        }
    }
}
