// Stand-in for the host's Autodesk.Revit.DB.Events.DocumentChangedEventArgs (RevitAPI):
// the ids that one committed, undone or redone transaction added, changed and deleted.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Events
{
    /// <summary>
    /// Revit's version also gives the transaction names through GetTransactionNames and whether a
    /// change was triggered through IsChangeTriggered. This stub has neither.
    /// </summary>
    public class DocumentChangedEventArgs : EventArgs
    {
        private readonly Document _document;
        private readonly ICollection<ElementId> _added;
        private readonly ICollection<ElementId> _modified;
        private readonly ICollection<ElementId> _deleted;

        public DocumentChangedEventArgs(Document document, UndoOperation operation,
            ICollection<ElementId> added, ICollection<ElementId> modified, ICollection<ElementId> deleted)
        {
            _document = document;
            Operation = operation;
            _added = added ?? new List<ElementId>();
            _modified = modified ?? new List<ElementId>();
            _deleted = deleted ?? new List<ElementId>();
        }

        public UndoOperation Operation { get; }

        /// <summary>Raises the application's DocumentChanged for a committed transaction.</summary>
        internal static void Raise(Document document, TransactionLog committed)
        {
            var application = document.Application;
            if (application == null)
            {
                return;
            }

            var added = committed.AddedIds.Select(id => id.IntegerValue).ToList();
            var deleted = committed.DeletedIds.Select(id => id.IntegerValue).ToList();
            var modified = committed.ModifiedIds.Select(id => id.IntegerValue).ToList();
            application.RaiseDocumentChanged(new DocumentChangedEventArgs(document, UndoOperation.TransactionCommitted,
                Ids(added.Except(deleted)), Ids(modified.Except(added).Except(deleted)), Ids(deleted.Except(added))));
        }

        private static ICollection<ElementId> Ids(IEnumerable<int> ids)
        {
            return ids.Distinct().Select(i => new ElementId(i)).ToList();
        }

        public Document GetDocument()
        {
            return _document;
        }

        public ICollection<ElementId> GetAddedElementIds()
        {
            return new List<ElementId>(_added);
        }

        public ICollection<ElementId> GetAddedElementIds(ElementFilter filter)
        {
            // A null filter fails here with NullReferenceException, and only once an id is tested.
            // Revit rejects it with ArgumentNullException.
            return _added.Where(id => filter.PassesFilter(_document, id)).ToList();
        }

        public ICollection<ElementId> GetModifiedElementIds()
        {
            return new List<ElementId>(_modified);
        }

        public ICollection<ElementId> GetModifiedElementIds(ElementFilter filter)
        {
            return _modified.Where(id => filter.PassesFilter(_document, id)).ToList();
        }

        public ICollection<ElementId> GetDeletedElementIds()
        {
            return new List<ElementId>(_deleted);
        }
    }
}
