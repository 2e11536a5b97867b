// Stand-in for the host's Autodesk.Revit.DB.Events.FamilyLoadingIntoDocumentEventArgs (RevitAPI).
using System;

namespace Autodesk.Revit.DB.Events
{
    public class FamilyLoadingIntoDocumentEventArgs : EventArgs
    {
        public FamilyLoadingIntoDocumentEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }
}
