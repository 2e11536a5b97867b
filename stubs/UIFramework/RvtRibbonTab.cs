// Stand-in for the host's UIFramework.RvtRibbonTab (UIFramework): a tab of the host's own.
using Autodesk.Windows;

namespace UIFramework
{
    public class RvtRibbonTab : RibbonTab
    {
    }
}
