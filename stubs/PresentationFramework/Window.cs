// Runtime stand-in of WPF's System.Windows.Window (PresentationFramework) under Mono, not used at compile time: the type loads, but a window cannot be made here.
using System.Windows.Controls;

namespace System.Windows
{
    public class Window : ContentControl
    {
        public Window()
        {
            throw new NotSupportedException("WPF does not run here");
        }

        /// <summary>Shows nothing: a window cannot be shown here.</summary>
        public bool? ShowDialog()
        {
            throw new NotSupportedException("WPF does not run here");
        }

        /// <summary>Nothing is open, so nothing closes.</summary>
        public void Close()
        {
        }
    }
}
