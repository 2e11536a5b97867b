// Runtime stand-in of WPF's System.Windows.WindowStartupLocation (PresentationFramework) under Mono, not used at compile time: where a window would open.
namespace System.Windows
{
    public enum WindowStartupLocation
    {
        Manual,
        CenterScreen,
        CenterOwner
    }
}
