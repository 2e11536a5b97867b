// Runtime stand-in of WPF's System.Windows.Controls.TreeViewItem (PresentationFramework) under Mono, not used at compile time: a tree item; nothing is shown.
namespace System.Windows.Controls
{
    public class TreeViewItem : HeaderedItemsControl
    {
    }
}
