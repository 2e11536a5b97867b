// Stand-in for the host's Autodesk.Revit.UI.Events.DisplayingOptionsDialogEventArgs (RevitAPIUI).
using System;

namespace Autodesk.Revit.UI.Events
{
    public class DisplayingOptionsDialogEventArgs : EventArgs
    {
    }
}
