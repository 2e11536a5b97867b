// Runtime stand-in of WPF's System.Windows.Controls.ContentControl (PresentationFramework) under Mono, not used at compile time: a base type of windows and controls.
namespace System.Windows.Controls
{
    public class ContentControl : Control
    {
        public ContentControl()
        {
        }
    }
}
