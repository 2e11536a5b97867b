// Runtime stand-in of WPF's System.Windows.Controls.TreeView (PresentationFramework) under Mono, not used at compile time: a tree; nothing is shown.
namespace System.Windows.Controls
{
    public class TreeView : ItemsControl
    {
    }
}
