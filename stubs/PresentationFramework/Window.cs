// Runtime stand-in of WPF's System.Windows.Window (PresentationFramework) under Mono, not used at compile time: the type loads, but a window cannot be made here.
using System.ComponentModel;
using System.Windows.Controls;

namespace System.Windows
{
    public class Window : ContentControl
    {
        public Window()
        {
            throw new NotSupportedException("WPF does not run here");
        }

        public string Title { get; set; }

        public Window Owner { get; set; }

        public bool? DialogResult { get; set; }

        public double Left { get; set; }

        public double Top { get; set; }

        public WindowStartupLocation WindowStartupLocation { get; set; }

        public event EventHandler Activated;

        public event EventHandler Deactivated;

        public event EventHandler ContentRendered;

        public event CancelEventHandler Closing;

        public event EventHandler Closed;

        /// <summary>Shows nothing: a window cannot be shown here.</summary>
        public void Show()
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
