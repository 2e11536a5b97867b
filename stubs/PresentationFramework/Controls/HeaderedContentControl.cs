// Runtime stand-in of WPF's System.Windows.Controls.HeaderedContentControl (PresentationFramework) under Mono, not used at compile time: a base type of the group boxes; nothing is shown.
namespace System.Windows.Controls
{
    public class HeaderedContentControl : ContentControl
    {
    }
}
