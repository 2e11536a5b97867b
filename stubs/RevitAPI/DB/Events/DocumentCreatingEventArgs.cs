// Stand-in for the host's Autodesk.Revit.DB.Events.DocumentCreatingEventArgs (RevitAPI).
using System;

namespace Autodesk.Revit.DB.Events
{
    public class DocumentCreatingEventArgs : EventArgs
    {
    }
}
