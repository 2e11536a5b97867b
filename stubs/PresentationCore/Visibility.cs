// Runtime stand-in of WPF's System.Windows.Visibility (PresentationCore) under Mono, not used at compile time: whether an element would be shown.
namespace System.Windows
{
    public enum Visibility : byte
    {
        Visible,
        Hidden,
        Collapsed
    }
}
