// Stand-in for the host's Autodesk.Revit.DB.Events.WorksharedOperationProgressChangedEventArgs (RevitAPI).
using System;

namespace Autodesk.Revit.DB.Events
{
    public class WorksharedOperationProgressChangedEventArgs : EventArgs
    {
    }
}
