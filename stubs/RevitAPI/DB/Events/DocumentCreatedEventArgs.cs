// Stand-in for the host's Autodesk.Revit.DB.Events.DocumentCreatedEventArgs (RevitAPI).
using System;

namespace Autodesk.Revit.DB.Events
{
    /// <summary>
    /// Revit's version also reports a Status, which this stub lacks.
    /// </summary>
    public class DocumentCreatedEventArgs : EventArgs
    {
        public DocumentCreatedEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }
}
