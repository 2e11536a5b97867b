// Runtime stand-in of WPF's System.Windows.VerticalAlignment (PresentationFramework) under Mono, not used at compile time: where an element would sit down.
namespace System.Windows
{
    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom,
        Stretch
    }
}
