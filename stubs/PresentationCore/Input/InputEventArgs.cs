// Runtime stand-in of WPF's System.Windows.Input.InputEventArgs (PresentationCore) under Mono, not used at compile time: a base type of the input events; no device.
namespace System.Windows.Input
{
    public class InputEventArgs : RoutedEventArgs
    {
    }
}
