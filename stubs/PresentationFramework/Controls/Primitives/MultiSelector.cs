// Runtime stand-in of WPF's System.Windows.Controls.Primitives.MultiSelector (PresentationFramework) under Mono, not used at compile time: a base type of the grids; nothing is shown.
namespace System.Windows.Controls.Primitives
{
    public abstract class MultiSelector : Selector
    {
    }
}
