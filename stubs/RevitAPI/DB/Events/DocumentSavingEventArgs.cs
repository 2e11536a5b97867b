// Stand-in for the host's Autodesk.Revit.DB.Events.DocumentSavingEventArgs (RevitAPI).
using System;

namespace Autodesk.Revit.DB.Events
{
    /// <summary>
    /// Unlike the host's saving event arguments, these offer no way to cancel the save.
    /// </summary>
    public class DocumentSavingEventArgs : EventArgs
    {
        public DocumentSavingEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }
}
