// Stand-in for the host's UIFramework.RevitRibbonControl (UIFramework): the host's ribbon, which
// is the session's one ribbon of Autodesk.Windows.ComponentManager.
using Autodesk.Windows;

namespace UIFramework
{
    public class RevitRibbonControl : RibbonControl
    {
        public static RibbonControl RibbonControl => ComponentManager.Ribbon;
    }
}
