// Runtime stand-in of WPF's System.Windows.Controls.DataGrid (PresentationFramework) under Mono, not used at compile time: a grid; nothing is shown.
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    public class DataGrid : MultiSelector
    {
    }
}
