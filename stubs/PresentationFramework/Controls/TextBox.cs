// Runtime stand-in of WPF's System.Windows.Controls.TextBox (PresentationFramework) under Mono, not used at compile time: the text it holds; nothing is shown.
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    public class TextBox : TextBoxBase
    {
        public string Text { get; set; }
    }
}
