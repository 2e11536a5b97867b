// Runtime stand-in of WPF's System.Windows.Controls.Image (PresentationFramework) under Mono, not used at compile time: an image element; nothing is drawn.
namespace System.Windows.Controls
{
    public class Image : FrameworkElement
    {
    }
}
