// Runtime stand-in of WPF's System.Windows.Controls.Primitives.TextBoxBase (PresentationFramework) under Mono, not used at compile time: a base type of the text boxes; no editing.
namespace System.Windows.Controls.Primitives
{
    public abstract class TextBoxBase : Control
    {
    }
}
