using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;


namespace MainUi
{
    /// <summary>
    ///     For handling the event of active document chaging.
    /// </summary>
    public sealed class ActiveDocumentSwitchingEventArgs : EventArgs
    {
        /// <summary>
        ///     The original event args to activate a view.
        /// </summary>
        public ViewActivatingEventArgs innerEventArgs;

        /// <summary>
        /// Set once in the constructor; the switch has not happened yet, so currentDocument is
        /// still the active one.
        /// </summary>
        readonly Document currentDocument;
        readonly Document newDocument;


        /// <inheritdoc />
        public ActiveDocumentSwitchingEventArgs(Document currentDocument, Document newDocument)
        {
            // No null check; callers decide whether a missing document is allowed.
            this.currentDocument = currentDocument;
            this.newDocument = newDocument;
        }

        /// <summary>
        ///     The current active document.
        /// </summary>
        public Document CurrentDocument
        {
            get => currentDocument;
        }

        /// <summary>
        ///     The new active document.
        /// </summary>
        public Document NewDocument
        {
            // The document about to become active, as passed second to the constructor.
            get => newDocument;
        }
    }
}
