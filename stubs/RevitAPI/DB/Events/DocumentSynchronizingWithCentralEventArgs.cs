// Stand-in for the host's Autodesk.Revit.DB.Events.DocumentSynchronizingWithCentralEventArgs (RevitAPI).
using System;

namespace Autodesk.Revit.DB.Events
{
    /// <summary>
    /// Unlike the host's, these arguments offer no way to cancel the synchronization.
    /// </summary>
    public class DocumentSynchronizingWithCentralEventArgs : EventArgs
    {
        public DocumentSynchronizingWithCentralEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }
}
