// Runtime stand-in of WPF's System.Windows.Controls.RadioButton (PresentationFramework) under Mono, not used at compile time: a radio button; nothing is clicked.
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    public class RadioButton : ToggleButton
    {
    }
}
