// Runtime stand-in of WPF's System.Windows.Controls.HeaderedItemsControl (PresentationFramework) under Mono, not used at compile time: a base type of the menu and tree items; nothing is shown.
namespace System.Windows.Controls
{
    public class HeaderedItemsControl : ItemsControl
    {
    }
}
