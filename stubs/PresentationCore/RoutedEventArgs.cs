// Runtime stand-in of WPF's System.Windows.RoutedEventArgs (PresentationCore) under Mono, not used at compile time: the event and source that an element event carries; nothing routes it.
namespace System.Windows
{
    public class RoutedEventArgs : EventArgs
    {
        public RoutedEventArgs()
        {
        }

        public RoutedEventArgs(RoutedEvent routedEvent)
        {
            RoutedEvent = routedEvent;
        }

        public RoutedEventArgs(RoutedEvent routedEvent, object source)
        {
            RoutedEvent = routedEvent;
            Source = source;
            OriginalSource = source;
        }

        public RoutedEvent RoutedEvent { get; set; }

        public object Source { get; set; }

        public object OriginalSource { get; private set; }

        public bool Handled { get; set; }
    }
}
