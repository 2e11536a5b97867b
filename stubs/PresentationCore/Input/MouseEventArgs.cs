// Runtime stand-in of WPF's System.Windows.Input.MouseEventArgs (PresentationCore) under Mono, not used at compile time: a mouse event; no device.
namespace System.Windows.Input
{
    public class MouseEventArgs : InputEventArgs
    {
    }
}
