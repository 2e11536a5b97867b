// Runtime stand-in of WPF's System.Windows.Controls.Control (PresentationFramework) under Mono, not used at compile time: a base type of the controls; no template.
namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public Control()
        {
        }
    }
}
