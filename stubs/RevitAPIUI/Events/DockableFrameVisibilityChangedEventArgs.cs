// Stand-in for the host's Autodesk.Revit.UI.Events.DockableFrameVisibilityChangedEventArgs (RevitAPIUI).
using System;

namespace Autodesk.Revit.UI.Events
{
    public class DockableFrameVisibilityChangedEventArgs : EventArgs
    {
        public DockableFrameVisibilityChangedEventArgs(DockablePaneId paneId, bool dockableFrameShown)
        {
            PaneId = paneId;
            DockableFrameShown = dockableFrameShown;
        }

        public DockablePaneId PaneId { get; }

        public bool DockableFrameShown { get; }
    }
}
