// Stand-in for the host's Autodesk.Windows.RibbonPanel (AdWindows).
namespace Autodesk.Windows
{
    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; } = new RibbonPanelSource();

        public bool IsVisible { get; set; } = true;
    }
}
