// Runtime stand-in of WPF's System.Windows.RoutingStrategy (PresentationCore) under Mono, not used at compile time: how an element event would travel; nothing routes it.
namespace System.Windows
{
    public enum RoutingStrategy
    {
        Tunnel,
        Bubble,
        Direct
    }
}
