// Runtime stand-in of WPF's System.Windows.Controls.Border (PresentationFramework) under Mono, not used at compile time: a border; nothing is drawn.
namespace System.Windows.Controls
{
    public class Border : Decorator
    {
    }
}
