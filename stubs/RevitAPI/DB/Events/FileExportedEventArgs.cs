// Stand-in for the host's Autodesk.Revit.DB.Events.FileExportedEventArgs (RevitAPI).
using System;

namespace Autodesk.Revit.DB.Events
{
    public class FileExportedEventArgs : EventArgs
    {
        public FileExportedEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }
}
