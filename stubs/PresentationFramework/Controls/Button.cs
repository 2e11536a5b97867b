// Runtime stand-in of WPF's System.Windows.Controls.Button (PresentationFramework) under Mono, not used at compile time: a button; nothing is clicked.
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    public class Button : ButtonBase
    {
    }
}
