// Runtime stand-in of WPF's System.Windows.Controls.Page (PresentationFramework) under Mono, not used at compile time: the type loads, but a page cannot be made here.
namespace System.Windows.Controls
{
    public class Page : FrameworkElement
    {
        public Page()
        {
            throw new NotSupportedException("WPF does not run here");
        }
    }
}
