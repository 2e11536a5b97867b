// Stand-in for the host's Autodesk.Revit.DB.Events.ElementTypeDuplicatedEventArgs (RevitAPI).
using System;

namespace Autodesk.Revit.DB.Events
{
    public class ElementTypeDuplicatedEventArgs : EventArgs
    {
        public ElementTypeDuplicatedEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }
}
