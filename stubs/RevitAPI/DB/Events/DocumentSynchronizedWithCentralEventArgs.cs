// Stand-in for the host's Autodesk.Revit.DB.Events.DocumentSynchronizedWithCentralEventArgs (RevitAPI).
using System;

namespace Autodesk.Revit.DB.Events
{
    public class DocumentSynchronizedWithCentralEventArgs : EventArgs
    {
        public DocumentSynchronizedWithCentralEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }
}
