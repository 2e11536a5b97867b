// Runtime stand-in of WPF's System.Windows.Controls.Primitives.ButtonBase (PresentationFramework) under Mono, not used at compile time: a base type of the buttons; nothing is clicked.
namespace System.Windows.Controls.Primitives
{
    public abstract class ButtonBase : ContentControl
    {
    }
}
