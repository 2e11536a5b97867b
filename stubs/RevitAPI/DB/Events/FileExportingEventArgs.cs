// Stand-in for the host's Autodesk.Revit.DB.Events.FileExportingEventArgs (RevitAPI).
using System;

namespace Autodesk.Revit.DB.Events
{
    /// <summary>
    /// Unlike the host's, these arguments offer no way to cancel the export.
    /// </summary>
    public class FileExportingEventArgs : EventArgs
    {
        public FileExportingEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }
}
