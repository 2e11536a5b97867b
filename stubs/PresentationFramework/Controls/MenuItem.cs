// Runtime stand-in of WPF's System.Windows.Controls.MenuItem (PresentationFramework) under Mono, not used at compile time: a menu item; nothing is shown.
namespace System.Windows.Controls
{
    public class MenuItem : HeaderedItemsControl
    {
    }
}
