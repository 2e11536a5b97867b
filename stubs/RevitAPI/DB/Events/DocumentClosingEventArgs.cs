// Stand-in for the host's Autodesk.Revit.DB.Events.DocumentClosingEventArgs (RevitAPI).
using System;

namespace Autodesk.Revit.DB.Events
{
    /// <summary>
    /// Revit's version can be cancelled through Cancel, which this stub lacks.
    /// </summary>
    public class DocumentClosingEventArgs : EventArgs
    {
        public DocumentClosingEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }
}
