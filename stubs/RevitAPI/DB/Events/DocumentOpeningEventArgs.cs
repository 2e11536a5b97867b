// Stand-in for the host's Autodesk.Revit.DB.Events.DocumentOpeningEventArgs (RevitAPI).
using System;

namespace Autodesk.Revit.DB.Events
{
    public class DocumentOpeningEventArgs : EventArgs
    {
    }
}
