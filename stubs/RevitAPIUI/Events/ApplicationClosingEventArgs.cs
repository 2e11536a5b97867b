// Stand-in for the host's Autodesk.Revit.UI.Events.ApplicationClosingEventArgs (RevitAPIUI).
using System;

namespace Autodesk.Revit.UI.Events
{
    public class ApplicationClosingEventArgs : EventArgs
    {
        public ApplicationClosingEventArgs(bool cancellable)
        {
            Cancellable = cancellable;
        }

        public bool Cancellable { get; }
    }
}
