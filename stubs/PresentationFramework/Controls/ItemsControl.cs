// Runtime stand-in of WPF's System.Windows.Controls.ItemsControl (PresentationFramework) under Mono, not used at compile time: a base type of the item lists; nothing is shown.
namespace System.Windows.Controls
{
    public class ItemsControl : Control
    {
    }
}
