// Runtime stand-in of WPF's System.Windows.Controls.ListView (PresentationFramework) under Mono, not used at compile time: a list; nothing is shown.
namespace System.Windows.Controls
{
    public class ListView : ListBox
    {
    }
}
