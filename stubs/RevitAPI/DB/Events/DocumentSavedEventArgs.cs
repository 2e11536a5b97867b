// Stand-in for the host's Autodesk.Revit.DB.Events.DocumentSavedEventArgs (RevitAPI).
using System;

namespace Autodesk.Revit.DB.Events
{
    /// <summary>
    /// Revit's version also reports a Status, which this stub lacks.
    /// </summary>
    public class DocumentSavedEventArgs : EventArgs
    {
        public DocumentSavedEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }
}
