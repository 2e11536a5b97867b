// Runtime stand-in of WPF's System.Windows.HorizontalAlignment (PresentationFramework) under Mono, not used at compile time: where an element would sit across.
namespace System.Windows
{
    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Stretch
    }
}
