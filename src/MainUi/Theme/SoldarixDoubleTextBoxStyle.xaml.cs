/*
 * Supplies the code-behind for a double text box style by forwarding its mouse, key, text-changed,
 * text-input and paste events to the static helpers on SoldarixTextBoxStyle. Key-up, text-input
 * and paste also hand over IsDouble, a local validator that caps the absolute value at 9999999.
 * The other events pass through with no validator.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace MainUi.Theme
{
    /// <summary>
    /// SoldarixDoubleTextBoxStyle.xaml 的交互逻辑
    /// </summary>
    public partial class SoldarixDoubleTextBoxStyle : ResourceDictionary
    {
        public SoldarixDoubleTextBoxStyle()
        {
            InitializeComponent();
        }

        [DebuggerStepThrough]
        protected virtual void ThisMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SoldarixTextBoxStyle.StaticMouseDoubleClick(sender, e);
        }

        [DebuggerStepThrough]
        protected virtual void ThisPreviewKeyDown(object sender, KeyEventArgs e)
        {
            SoldarixTextBoxStyle.StaticPreviewKeyDown(sender, e);
        }

        [DebuggerStepThrough]
        protected virtual void ThisPreviewKeyUp(object sender, KeyEventArgs e)
        {
            SoldarixTextBoxStyle.StaticPreviewKeyUp(sender, e);
        }

        [DebuggerStepThrough]
        protected virtual void ThisKeyUp(object sender, KeyEventArgs e)
        {
            // Each call wraps the static IsDouble in a new Predicate. The text-input and paste
            // handlers below are given the same rule.
            SoldarixTextBoxStyle.StaticKeyUp(sender, e, new Predicate<string>(IsDouble));
        }

        [DebuggerStepThrough]
        protected virtual void ThisPreviewTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            SoldarixTextBoxStyle.StaticPreviewTextChanged(sender, e);
        }

        [DebuggerStepThrough]
        protected virtual void ThisPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            SoldarixTextBoxStyle.StaticPreviewTextInput(sender, e, new Predicate<string>(IsDouble));
        }

        [DebuggerStepThrough]
        protected virtual void ThisPasting(object sender, DataObjectPastingEventArgs e)
        {
            SoldarixTextBoxStyle.StaticPasting(sender, e, new Predicate<string>(IsDouble));
        }

        private static bool IsDouble(string text)
        {
            // Null, empty or whitespace text is rejected before parsing, and TryParse reads the
            // text with the current culture. Because the absolute value is compared, both signs
            // share one bound: "-9999999" passes, while "1e8" parses to 100000000 and fails.
            return !string.IsNullOrWhiteSpace(text) && double.TryParse(text, out var d) && Math.Abs(d) <= 9999999.0;
        }
    }
}
