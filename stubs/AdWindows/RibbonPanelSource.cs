// Stand-in for the host's Autodesk.Windows.RibbonPanelSource (AdWindows).
namespace Autodesk.Windows
{
    public class RibbonPanelSource
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }
}
