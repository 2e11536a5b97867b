// Runtime stand-in of WPF's System.Windows.UIElement (PresentationCore) under Mono, not used at compile time: a base type of the elements; no layout, no input.
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows
{
    public class UIElement : Visual
    {
        public UIElement()
        {
        }

        public Visibility Visibility { get; set; }

        public event MouseEventHandler MouseLeave;
    }
}
