// Stand-in for the host's Autodesk.Revit.DB.Events.FailuresProcessingEventArgs (RevitAPI).
using System;

namespace Autodesk.Revit.DB.Events
{
    public class FailuresProcessingEventArgs : EventArgs
    {
    }
}
