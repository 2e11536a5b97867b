// Stand-in for the host's Autodesk.Revit.DB.Events.ApplicationInitializedEventArgs (RevitAPI).
using System;

namespace Autodesk.Revit.DB.Events
{
    public class ApplicationInitializedEventArgs : EventArgs
    {
    }
}
