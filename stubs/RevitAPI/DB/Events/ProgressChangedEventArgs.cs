// Stand-in for the host's Autodesk.Revit.DB.Events.ProgressChangedEventArgs (RevitAPI).
using System;

namespace Autodesk.Revit.DB.Events
{
    public class ProgressChangedEventArgs : EventArgs
    {
    }
}
