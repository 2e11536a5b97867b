// Runtime stand-in of WPF's System.Windows.Controls.Label (PresentationFramework) under Mono, not used at compile time: a label; nothing is shown.
namespace System.Windows.Controls
{
    public class Label : ContentControl
    {
    }
}
