// Stand-in for the host's Autodesk.Windows.RibbonControl (AdWindows): the ribbon's tabs as data.
using System.Collections.ObjectModel;
using System.Linq;

namespace Autodesk.Windows
{
    public class RibbonControl
    {
        public ObservableCollection<RibbonTab> Tabs { get; } = new ObservableCollection<RibbonTab>();

        /// <summary>How many times the layout was asked to update.</summary>
        public int LayoutUpdates { get; private set; }

        public RibbonTab FindTab(string id)
        {
            return Tabs.FirstOrDefault(t => t.Id == id);
        }

        public void UpdateLayout()
        {
            LayoutUpdates++;
        }
    }
}
