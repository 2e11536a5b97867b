// Runtime stand-in of WPF's System.Windows.Controls.DataGridRow (PresentationFramework) under Mono, not used at compile time: a row of a grid; nothing is shown.
namespace System.Windows.Controls
{
    public class DataGridRow : Control
    {
    }
}
