// Stand-in for the host's Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs (RevitAPIUI).
using System;

namespace Autodesk.Revit.UI.Events
{
    public class DialogBoxShowingEventArgs : EventArgs
    {
    }
}
