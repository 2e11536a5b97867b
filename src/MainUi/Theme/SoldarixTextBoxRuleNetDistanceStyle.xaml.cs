/*
 * Supplies the code-behind for a rule net distance text box style, forwarding mouse, key,
 * text-changed, text-input and paste events to the static helpers on SoldarixTextBoxStyle. Key-up,
 * text-input and paste also hand over IsRuleNetDistance. That validator accepts text only when
 * SoldarixTextBoxStyle.IsNatural accepts it and its integer value lies between 0 and 9999
 * inclusive. The other events pass through with no validator, and the class holds no state.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace MainUi.Theme
{
    /// <summary>
    /// SoldarixTextBoxRuleNetDistanceStyle.xaml 的交互逻辑
    /// </summary>
    public partial class SoldarixTextBoxRuleNetDistanceStyle : ResourceDictionary
    {
        /// <summary>
        /// The constructor loads the style markup, whose event setters name the handlers below.
        /// Each handler passes its event to the shared helpers in SoldarixTextBoxStyle.
        /// </summary>
        public SoldarixTextBoxRuleNetDistanceStyle()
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
            // The same IsRuleNetDistance predicate is built for key-up, text-input and paste, so
            // all three apply one range rule.
            SoldarixTextBoxStyle.StaticKeyUp(sender, e, new Predicate<string>(IsRuleNetDistance));
        }

        [DebuggerStepThrough]
        protected virtual void ThisPreviewTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            SoldarixTextBoxStyle.StaticPreviewTextChanged(sender, e);
        }

        [DebuggerStepThrough]
        protected virtual void ThisPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            SoldarixTextBoxStyle.StaticPreviewTextInput(sender, e, new Predicate<string>(IsRuleNetDistance));
        }

        [DebuggerStepThrough]
        protected virtual void ThisPasting(object sender, DataObjectPastingEventArgs e)
        {
            SoldarixTextBoxStyle.StaticPasting(sender, e, new Predicate<string>(IsRuleNetDistance));
        }

        private static bool IsRuleNetDistance(string text)
        {
            // IsNatural is checked first, so int.Parse only sees text that this check has already
            // accepted. Any text it rejects returns false without being parsed.
            if (SoldarixTextBoxStyle.IsNatural(text))
            {
                int value = int.Parse(text);
                // Both bounds are inclusive: "0" and "9999" return true, while "10000" parses to
                // 10000 and returns false.
                if (value >= 0 && value <= 9999)
                {
                    return true;
                }

                return false;
            }

            // This branch is reached when IsNatural rejects the text, so no parse happens.
            return false;
        }
    }
}
