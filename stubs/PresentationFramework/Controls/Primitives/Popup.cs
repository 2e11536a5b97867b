// Runtime stand-in of WPF's System.Windows.Controls.Primitives.Popup (PresentationFramework) under Mono, not used at compile time: a popup; nothing opens.
namespace System.Windows.Controls.Primitives
{
    public class Popup : FrameworkElement
    {
    }
}
