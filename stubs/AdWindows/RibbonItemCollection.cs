// Stand-in for the host's Autodesk.Windows.RibbonItemCollection (AdWindows).
using System.Collections.ObjectModel;

namespace Autodesk.Windows
{
    public class RibbonItemCollection : ObservableCollection<RibbonItem>
    {
    }
}
