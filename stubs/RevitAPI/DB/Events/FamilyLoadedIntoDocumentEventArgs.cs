// Stand-in for the host's Autodesk.Revit.DB.Events.FamilyLoadedIntoDocumentEventArgs (RevitAPI).
using System;

namespace Autodesk.Revit.DB.Events
{
    public class FamilyLoadedIntoDocumentEventArgs : EventArgs
    {
        public FamilyLoadedIntoDocumentEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }
}
