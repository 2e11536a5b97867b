// Runtime stand-in of WPF's System.Windows.Markup.IStyleConnector (PresentationFramework) under Mono, not used at compile time: the hook that markup would call; nothing calls it here.
namespace System.Windows.Markup
{
    public interface IStyleConnector
    {
        void Connect(int connectionId, object target);
    }
}
