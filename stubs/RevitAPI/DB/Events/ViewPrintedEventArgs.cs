// Stand-in for the host's Autodesk.Revit.DB.Events.ViewPrintedEventArgs (RevitAPI).
using System;

namespace Autodesk.Revit.DB.Events
{
    public class ViewPrintedEventArgs : EventArgs
    {
        public ViewPrintedEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }
}
