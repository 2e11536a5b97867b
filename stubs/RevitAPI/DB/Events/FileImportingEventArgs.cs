// Stand-in for the host's Autodesk.Revit.DB.Events.FileImportingEventArgs (RevitAPI).
using System;

namespace Autodesk.Revit.DB.Events
{
    public class FileImportingEventArgs : EventArgs
    {
        public FileImportingEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }
}
