// Stand-in for the host's Autodesk.Revit.UI.Events.FabricationPartBrowserChangedEventArgs (RevitAPIUI).
using System;

namespace Autodesk.Revit.UI.Events
{
    public class FabricationPartBrowserChangedEventArgs : EventArgs
    {
    }
}
