// Runtime stand-in of WPF's System.Windows.Controls.GroupBox (PresentationFramework) under Mono, not used at compile time: a group box; nothing is shown.
namespace System.Windows.Controls
{
    public class GroupBox : HeaderedContentControl
    {
    }
}
