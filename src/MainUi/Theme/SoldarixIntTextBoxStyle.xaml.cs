/*
 * Supplies the code-behind for an integer text box style, forwarding double-click, key-down,
 * key-up, text-changed, text-input and paste events to static helpers on SoldarixTextBoxStyle.
 * Only key-up, text-input and paste pass a validator, SoldarixTextBoxStyle.IsInt. The other events
 * forward just the sender and arguments, and the class keeps no state.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;


namespace MainUi.Theme
{
    /// <summary>
    /// SoldarixIntTextBoxStyle.xaml 的交互逻辑
    /// </summary>
    public partial class SoldarixIntTextBoxStyle : ResourceDictionary
    {
        /// <summary>
        /// The constructor loads the style markup, whose event setters name the handlers below.
        /// Each handler passes its event to the shared helpers in SoldarixTextBoxStyle.
        /// </summary>
        public SoldarixIntTextBoxStyle()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each handler is marked DebuggerStepThrough so the debugger skips this forwarder when
        /// stepping. Each is also protected virtual, so a derived dictionary can override one event
        /// on its own.
        /// </summary>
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
            // Key-up, text-input and paste share IsInt as their validator. Changing the rule for
            // one of them without the others would make those paths check text differently.
            SoldarixTextBoxStyle.StaticKeyUp(sender, e, SoldarixTextBoxStyle.IsInt);
        }

        [DebuggerStepThrough]
        protected virtual void ThisPreviewTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            SoldarixTextBoxStyle.StaticPreviewTextChanged(sender, e);
        }

        [DebuggerStepThrough]
        protected virtual void ThisPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            SoldarixTextBoxStyle.StaticPreviewTextInput(sender, e, SoldarixTextBoxStyle.IsInt);
        }

        [DebuggerStepThrough]
        protected virtual void ThisPasting(object sender, DataObjectPastingEventArgs e)
        {
            SoldarixTextBoxStyle.StaticPasting(sender, e, SoldarixTextBoxStyle.IsInt);
        }
    }
}
