// Stand-in for the host's Autodesk.Revit.UI.Events.ViewActivatingEventArgs (RevitAPIUI).
using System;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Events
{
    public class ViewActivatingEventArgs : EventArgs
    {
        public ViewActivatingEventArgs(View currentActiveView, View newActiveView)
        {
            CurrentActiveView = currentActiveView;
            NewActiveView = newActiveView;
        }

        public View CurrentActiveView { get; }

        public View NewActiveView { get; }
    }
}
