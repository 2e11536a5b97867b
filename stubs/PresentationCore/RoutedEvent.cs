// Runtime stand-in of WPF's System.Windows.RoutedEvent (PresentationCore) under Mono, not used at compile time: the name and owner of an event; nothing routes it.
namespace System.Windows
{
    public sealed class RoutedEvent
    {
        internal RoutedEvent(string name, Type ownerType)
        {
            Name = name;
            OwnerType = ownerType;
        }

        public string Name { get; }

        public Type OwnerType { get; }
    }
}
