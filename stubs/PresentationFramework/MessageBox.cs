// Runtime stand-in of WPF's System.Windows.MessageBox (PresentationFramework) under Mono, not used at compile time: a message box cannot be shown here.
namespace System.Windows
{
    public sealed class MessageBox
    {
        private MessageBox()
        {
        }

        public static MessageBoxResult Show(string messageBoxText)
        {
            throw new NotSupportedException("WPF does not run here");
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            throw new NotSupportedException("WPF does not run here");
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            throw new NotSupportedException("WPF does not run here");
        }
    }
}
