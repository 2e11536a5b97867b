// Runtime stand-in of WPF's System.Windows.Controls.ContextMenu (PresentationFramework) under Mono, not used at compile time: a context menu; nothing opens.
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    public class ContextMenu : MenuBase
    {
    }
}
