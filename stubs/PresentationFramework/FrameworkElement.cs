// Runtime stand-in of WPF's System.Windows.FrameworkElement (PresentationFramework) under Mono, not used at compile time: a base type of the controls; no layout.
namespace System.Windows
{
    public class FrameworkElement : UIElement
    {
        public FrameworkElement()
        {
        }

        public double Width { get; set; }

        public double MinWidth { get; set; }
    }
}
