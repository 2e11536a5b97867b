// Runtime stand-in of WPF's System.Windows.Controls.Panel (PresentationFramework) under Mono, not used at compile time: a base type of the panels; no layout.
namespace System.Windows.Controls
{
    public abstract class Panel : FrameworkElement
    {
    }
}
