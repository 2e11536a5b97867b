// Runtime stand-in of WPF's System.Windows.RoutedEventHandler (PresentationCore) under Mono, not used at compile time: the handler type of the element events.
namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
}
