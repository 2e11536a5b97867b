// Runtime stand-in of WPF's System.Windows.Controls.Decorator (PresentationFramework) under Mono, not used at compile time: a base type of the borders; no layout.
namespace System.Windows.Controls
{
    public class Decorator : FrameworkElement
    {
    }
}
