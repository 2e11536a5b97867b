// Runtime stand-in of WPF's System.Windows.Controls.ComboBox (PresentationFramework) under Mono, not used at compile time: a drop-down list; nothing is shown.
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    public class ComboBox : Selector
    {
    }
}
