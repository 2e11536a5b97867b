// Runtime stand-in of WPF's System.Windows.Controls.Primitives.RangeBase (PresentationFramework) under Mono, not used at compile time: a base type of the range controls; nothing is shown.
namespace System.Windows.Controls.Primitives
{
    public abstract class RangeBase : Control
    {
    }
}
