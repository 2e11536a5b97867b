// Stand-in for the host's Autodesk.Revit.DB.Transaction (RevitAPI): the one open change of a document;
// a roll-back takes its added elements out and puts its deleted ones back.
using System;

namespace Autodesk.Revit.DB
{
    public class Transaction : IDisposable
    {
        private readonly Document document;
        private string name;
        private TransactionStatus status = TransactionStatus.Uninitialized;
        private TransactionLog log;
        private FailureHandlingOptions failureHandlingOptions = new FailureHandlingOptions();

        public Transaction(Document document)
            : this(document, string.Empty)
        {
        }

        public Transaction(Document document, string name)
        {
            this.document = document ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(document));
            this.name = name ?? string.Empty;
        }

        public bool IsValidObject
        {
            get { return document.IsValidObject; }
        }

        public string GetName()
        {
            return name;
        }

        public void SetName(string name)
        {
            this.name = name ?? string.Empty;
        }

        public TransactionStatus Start()
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has no name.");
            }
            if (status == TransactionStatus.Started)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has already been started.");
            }
            if (document.ActiveTransaction != null)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Another transaction is open in the document.");
            }
            if (document.IsReadOnly)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is read-only.");
            }
            log = new TransactionLog(document, document.OpenGroup);
            document.OpenTransaction = log;
            document.ActiveTransaction = this;
            status = TransactionStatus.Started;
            return status;
        }

        public TransactionStatus Start(string name)
        {
            SetName(name);
            return Start();
        }

        /// <summary>
        /// Always ends Committed with no failure processing, whereas Revit's Commit can return
        /// RolledBack or Pending when failures arise.
        /// </summary>
        public TransactionStatus Commit()
        {
            EnsureOpen();
            TransactionLog committed = log;
            UpdaterRegistry.OnCommitting(document, committed);
            Close();
            committed.MergeIntoParent();
            status = TransactionStatus.Committed;
            Autodesk.Revit.DB.Events.DocumentChangedEventArgs.Raise(document, committed);
            return status;
        }

        public TransactionStatus RollBack()
        {
            EnsureOpen();
            TransactionLog undone = log;
            Close();
            undone.Undo();
            status = TransactionStatus.RolledBack;
            return status;
        }

        public TransactionStatus GetStatus()
        {
            return status;
        }

        /// <summary>Started and not yet committed or rolled back.</summary>
        public bool HasStarted()
        {
            return status == TransactionStatus.Started;
        }

        public FailureHandlingOptions GetFailureHandlingOptions()
        {
            return failureHandlingOptions;
        }

        private void EnsureOpen()
        {
            if (status != TransactionStatus.Started)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has not been started.");
            }
            if (document.OpenTransaction != log)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("A sub-transaction of the transaction is still open.");
            }
        }

        private void Close()
        {
            document.OpenTransaction = null;
            document.ActiveTransaction = null;
            log = null;
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started && document.OpenTransaction == log)
            {
                RollBack();
            }
        }
    }
}
