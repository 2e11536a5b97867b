// Part of the stand-in for the host's transactions (RevitAPI): what an open transaction, sub-transaction or
// transaction group changed in the document, and the state it started from, so that a roll-back can undo it.
// Not a host type.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    internal class TransactionLog
    {
        private readonly List<KeyValuePair<bool, Element>> changes = new List<KeyValuePair<bool, Element>>();
        private readonly HashSet<ElementId> modified = new HashSet<ElementId>();
        private readonly List<Action> undos = new List<Action>();

        private readonly TransactionSnapshot snapshot;

        internal TransactionLog(Document document, TransactionLog parent)
        {
            Document = document;
            Parent = parent;
            snapshot = TransactionSnapshot.Take(document);
        }

        internal Document Document { get; }

        internal TransactionLog Parent { get; }

        /// <summary>The ids of the elements added, in order.</summary>
        internal IEnumerable<ElementId> AddedIds
        {
            get
            {
                foreach (var change in changes)
                {
                    if (change.Key)
                    {
                        yield return change.Value.Id;
                    }
                }
            }
        }

        /// <summary>The ids of the elements deleted, in order.</summary>
        internal IEnumerable<ElementId> DeletedIds
        {
            get
            {
                foreach (var change in changes)
                {
                    if (!change.Key)
                    {
                        yield return change.Value.Id;
                    }
                }
            }
        }

        /// <summary>The elements deleted, in order.</summary>
        internal IEnumerable<Element> DeletedElements
        {
            get
            {
                foreach (var change in changes)
                {
                    if (!change.Key)
                    {
                        yield return change.Value;
                    }
                }
            }
        }

        internal IEnumerable<ElementId> ModifiedIds
        {
            get { return modified; }
        }

        internal void RecordAdded(Element element)
        {
            changes.Add(new KeyValuePair<bool, Element>(true, element));
        }

        internal void RecordDeleted(Element element)
        {
            changes.Add(new KeyValuePair<bool, Element>(false, element));
        }

        internal void RecordModified(ElementId id)
        {
            modified.Add(id);
        }

        /// <summary>Records how to put back a state that an element held before a change (run on roll-back).</summary>
        internal void RecordUndo(Action undo)
        {
            undos.Add(undo);
        }

        /// <summary>Hands the changes on to the enclosing log, when there is one.</summary>
        internal void MergeIntoParent()
        {
            if (Parent != null)
            {
                Parent.changes.AddRange(changes);
                Parent.modified.UnionWith(modified);
                Parent.undos.AddRange(undos);
            }
        }

        /// <summary>Undoes the additions and deletions, the last first, and puts the elements' state back.</summary>
        internal void Undo()
        {
            for (int i = undos.Count - 1; i >= 0; i--)
            {
                undos[i]();
            }
            undos.Clear();
            for (int i = changes.Count - 1; i >= 0; i--)
            {
                if (changes[i].Key)
                {
                    Document.Remove(changes[i].Value.Id);
                }
                else
                {
                    Document.Restore(changes[i].Value);
                }
            }
            snapshot.Restore();
            changes.Clear();
            modified.Clear();
        }
    }
}
