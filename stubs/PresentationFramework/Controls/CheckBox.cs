// Runtime stand-in of WPF's System.Windows.Controls.CheckBox (PresentationFramework) under Mono, not used at compile time: a check box; nothing is clicked.
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    public class CheckBox : ToggleButton
    {
    }
}
