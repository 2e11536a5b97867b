// Stand-in for the host's Autodesk.Revit.DB.Events.ElementTypeDuplicatingEventArgs (RevitAPI).
using System;

namespace Autodesk.Revit.DB.Events
{
    public class ElementTypeDuplicatingEventArgs : EventArgs
    {
        public ElementTypeDuplicatingEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }
}
