/*
 * Restricts a text box to whole numbers from 1 to 9999999 by routing each event to
 * SoldarixTextBoxStyle's static handlers with IsNatural as the predicate.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MainUi.Theme
{
    /// <summary>
    /// Interaction logic for SoldarixUIntTextBoxStyle.xaml
    /// </summary>
    public partial class SoldarixUIntTextBoxStyle : ResourceDictionary
    {
        public SoldarixUIntTextBoxStyle()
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
            // On Return a lone "-" becomes "0" and is written to the binding source, even though
            // IsNatural rejects "0".
            SoldarixTextBoxStyle.StaticKeyUp(sender, e, SoldarixTextBoxStyle.IsNatural);
        }

        protected virtual void ThisPreviewTextChanged(object sender, TextChangedEventArgs e)
        {
            SoldarixTextBoxStyle.StaticPreviewTextChanged(sender, e);
        }

        protected virtual void ThisPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The period key gets past the key filter, but "1." fails uint parsing, so the
            // character is rejected here; a leading "0" is refused too, because 0 is below 1.
            SoldarixTextBoxStyle.StaticPreviewTextInput(sender, e, SoldarixTextBoxStyle.IsNatural);
        }

        protected virtual void ThisPasting(object sender, DataObjectPastingEventArgs e)
        {
            // A pasted string that is not a natural number within range is dropped, and the text
            // stays as it was.
            SoldarixTextBoxStyle.StaticPasting(sender, e, SoldarixTextBoxStyle.IsNatural);
        }
    }
}
