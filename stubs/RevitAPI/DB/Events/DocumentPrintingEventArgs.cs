// Stand-in for the host's Autodesk.Revit.DB.Events.DocumentPrintingEventArgs (RevitAPI).
using System;

namespace Autodesk.Revit.DB.Events
{
    /// <summary>
    /// Revit's version can be cancelled through Cancel, which this stub lacks.
    /// </summary>
    public class DocumentPrintingEventArgs : EventArgs
    {
        public DocumentPrintingEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }
}
