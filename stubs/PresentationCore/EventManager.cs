// Runtime stand-in of WPF's System.Windows.EventManager (PresentationCore) under Mono, not used at compile time: an element event is made and kept by name and owner; nothing routes it.
namespace System.Windows
{
    public static class EventManager
    {
        public static RoutedEvent RegisterRoutedEvent(string name, RoutingStrategy routingStrategy, Type handlerType, Type ownerType)
        {
            return new RoutedEvent(name, ownerType);
        }
    }
}
