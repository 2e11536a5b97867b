// Stand-in for the host's Autodesk.Revit.DB.Events.FileImportedEventArgs (RevitAPI).
using System;

namespace Autodesk.Revit.DB.Events
{
    public class FileImportedEventArgs : EventArgs
    {
        public FileImportedEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }
}
