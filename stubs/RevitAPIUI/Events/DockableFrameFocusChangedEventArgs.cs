// Stand-in for the host's Autodesk.Revit.UI.Events.DockableFrameFocusChangedEventArgs (RevitAPIUI).
using System;

namespace Autodesk.Revit.UI.Events
{
    public class DockableFrameFocusChangedEventArgs : EventArgs
    {
    }
}
