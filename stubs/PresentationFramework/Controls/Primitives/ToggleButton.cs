// Runtime stand-in of WPF's System.Windows.Controls.Primitives.ToggleButton (PresentationFramework) under Mono, not used at compile time: a two-state button; nothing is clicked.
namespace System.Windows.Controls.Primitives
{
    public class ToggleButton : ButtonBase
    {
    }
}
