// Runtime stand-in of WPF's System.Windows.Controls.UserControl (PresentationFramework) under Mono, not used at compile time: the type loads, but a user control cannot be made here.
namespace System.Windows.Controls
{
    public class UserControl : ContentControl
    {
        public UserControl()
        {
            throw new NotSupportedException("WPF does not run here");
        }
    }
}
