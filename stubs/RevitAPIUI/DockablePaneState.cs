// Stand-in for the host's Autodesk.Revit.UI.DockablePaneState (RevitAPIUI).
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public class DockablePaneState
    {
        public DockPosition DockPosition { get; set; } = DockPosition.Tabbed;

        public DockablePaneId TabBehind { get; set; }

        public Rectangle FloatingRectangle { get; private set; }

        public void SetFloatingRectangle(Rectangle rect)
        {
            FloatingRectangle = rect;
        }
    }
}
