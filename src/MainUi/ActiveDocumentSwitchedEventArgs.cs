using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;


namespace MainUi
{
    /// <summary>
    ///     For handling the event of active document chaged.
    /// </summary>
    public sealed class ActiveDocumentSwitchedEventArgs : EventArgs
    {
        /// <summary>
        ///     The original event args to activate a view.
        /// </summary>
        public ViewActivatedEventArgs innerEventArgs;

        /// <summary>
        /// Both documents are fixed at construction; only innerEventArgs is public and writable, so
        /// consumers read documents through the properties below.
        /// </summary>
        readonly Document previousDocument;
        readonly Document currentDocument;


        /// <inheritdoc />
        public ActiveDocumentSwitchedEventArgs(Document previousDocument, Document currentDocument)
        {
            // Either document may be null as far as this class is concerned; no check is made
            // here.
            this.previousDocument = previousDocument;
            this.currentDocument = currentDocument;
        }

        /// <summary>
        ///     The previous active document.
        /// </summary>
        public Document PreviousDocument
        {
            // Returns the document given first to the constructor, before the switch completed.
            get => previousDocument;
        }

        /// <summary>
        ///     The current active document.
        /// </summary>
        public Document CurrentDocument
        {
            get => currentDocument;
        }
    }
}
