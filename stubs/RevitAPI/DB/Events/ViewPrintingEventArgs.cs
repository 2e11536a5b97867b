// Stand-in for the host's Autodesk.Revit.DB.Events.ViewPrintingEventArgs (RevitAPI).
using System;

namespace Autodesk.Revit.DB.Events
{
    /// <summary>
    /// Unlike the host's, these arguments offer no way to cancel the printing.
    /// </summary>
    public class ViewPrintingEventArgs : EventArgs
    {
        public ViewPrintingEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }
}
