/*
 * Supplies the code-behind for a degree text box style: its handlers forward double-click,
 * key-down, key-up, text-changed, text-input and paste events to static helpers on
 * SoldarixTextBoxStyle. Only key-up, text-input and paste also receive a validator,
 * SoldarixTextBoxStyle.IsDegree. The other handlers pass just the sender and event arguments, and
 * the class keeps no state of its own.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace MainUi.Theme
{
    /// <summary>
    /// SoldarixDegreeTextBoxStyle.xaml 的交互逻辑
    /// </summary>
    public partial class SoldarixDegreeTextBoxStyle : ResourceDictionary
    {
        /// <summary>
        /// The constructor loads the style markup, whose event setters name the handlers below.
        /// Each handler passes its event to the shared helpers in SoldarixTextBoxStyle.
        /// </summary>
        public SoldarixDegreeTextBoxStyle()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DebuggerStepThrough keeps the debugger from stopping in this one-line forwarder. Because
        /// the handler is protected virtual, a derived dictionary can replace the forwarding for a
        /// single event.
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
            // Key-up, text-input and paste should all pass the same predicate, IsDegree here, so
            // that the three entry paths check text by one rule.
            SoldarixTextBoxStyle.StaticKeyUp(sender, e, SoldarixTextBoxStyle.IsDegree);
        }

        [DebuggerStepThrough]
        protected virtual void ThisPreviewTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            SoldarixTextBoxStyle.StaticPreviewTextChanged(sender, e);
        }

        [DebuggerStepThrough]
        protected virtual void ThisPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            SoldarixTextBoxStyle.StaticPreviewTextInput(sender, e, SoldarixTextBoxStyle.IsDegree);
        }

        [DebuggerStepThrough]
        protected virtual void ThisPasting(object sender, DataObjectPastingEventArgs e)
        {
            SoldarixTextBoxStyle.StaticPasting(sender, e, SoldarixTextBoxStyle.IsDegree);
        }
    }
}
