// Runtime stand-in of WPF's System.Windows.Controls.DataGridCell (PresentationFramework) under Mono, not used at compile time: a cell of a grid; nothing is shown.
namespace System.Windows.Controls
{
    public class DataGridCell : ContentControl
    {
    }
}
