// Runtime stand-in of WPF's System.Windows.Input.MouseEventHandler (PresentationCore) under Mono, not used at compile time: the handler type of the mouse events.
namespace System.Windows.Input
{
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
}
