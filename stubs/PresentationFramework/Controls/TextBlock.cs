// Runtime stand-in of WPF's System.Windows.Controls.TextBlock (PresentationFramework) under Mono, not used at compile time: the text it holds; nothing is shown.
namespace System.Windows.Controls
{
    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }
}
