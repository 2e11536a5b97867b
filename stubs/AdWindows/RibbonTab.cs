// Stand-in for the host's Autodesk.Windows.RibbonTab (AdWindows).
using System.Collections.ObjectModel;
using System.Linq;

namespace Autodesk.Windows
{
    public class RibbonTab
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public bool IsVisible { get; set; } = true;

        public ObservableCollection<RibbonPanel> Panels { get; } = new ObservableCollection<RibbonPanel>();

        public RibbonPanel FindPanel(string id)
        {
            return Panels.FirstOrDefault(p => p.Source != null && p.Source.Id == id);
        }
    }
}
