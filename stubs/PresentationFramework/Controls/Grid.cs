// Runtime stand-in of WPF's System.Windows.Controls.Grid (PresentationFramework) under Mono, not used at compile time: a panel; no layout.
namespace System.Windows.Controls
{
    public class Grid : Panel
    {
    }
}
