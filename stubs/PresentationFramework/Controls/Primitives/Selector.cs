// Runtime stand-in of WPF's System.Windows.Controls.Primitives.Selector (PresentationFramework) under Mono, not used at compile time: a base type of the lists that select; nothing is shown.
namespace System.Windows.Controls.Primitives
{
    public abstract class Selector : ItemsControl
    {
    }
}
