// Stand-in for the host's Autodesk.Windows.RibbonItem (AdWindows): a ribbon item kept as data.
namespace Autodesk.Windows
{
    public class RibbonItem
    {
        public string Id { get; set; }

        public string Text { get; set; }

        public string AutomationName { get; set; }

        public object ToolTip { get; set; }

        public bool IsVisible { get; set; } = true;
    }
}
