// Stand-in for the host's Autodesk.Revit.DB.Events.DocumentPrintedEventArgs (RevitAPI).
using System;

namespace Autodesk.Revit.DB.Events
{
    /// <summary>
    /// Revit's version also reports a Status, which this stub lacks.
    /// </summary>
    public class DocumentPrintedEventArgs : EventArgs
    {
        public DocumentPrintedEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }
}
