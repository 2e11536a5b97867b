// Runtime stand-in of WPF's System.Windows.Controls.ListBox (PresentationFramework) under Mono, not used at compile time: a list; nothing is shown.
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    public class ListBox : Selector
    {
    }
}
