// Stand-in for the host's Autodesk.Revit.DB.SubTransaction (RevitAPI): a part of an open transaction that
// can be rolled back alone.
using System;

namespace Autodesk.Revit.DB
{
    public class SubTransaction : IDisposable
    {
        private readonly Document document;
        private TransactionStatus status = TransactionStatus.Uninitialized;
        private TransactionLog log;

        public SubTransaction(Document document)
        {
            this.document = document ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(document));
        }

        public bool IsValidObject
        {
            get { return document.IsValidObject; }
        }

        public TransactionStatus Start()
        {
            if (status == TransactionStatus.Started)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The sub-transaction has already been started.");
            }
            if (document.OpenTransaction == null)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("A sub-transaction needs an open transaction.");
            }
            log = new TransactionLog(document, document.OpenTransaction);
            document.OpenTransaction = log;
            status = TransactionStatus.Started;
            return status;
        }

        public TransactionStatus Commit()
        {
            EnsureOpen();
            log.MergeIntoParent();
            document.OpenTransaction = log.Parent;
            log = null;
            status = TransactionStatus.Committed;
            return status;
        }

        public TransactionStatus RollBack()
        {
            EnsureOpen();
            document.OpenTransaction = log.Parent;
            log.Undo();
            log = null;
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

        private void EnsureOpen()
        {
            if (status != TransactionStatus.Started)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The sub-transaction has not been started.");
            }
            if (document.OpenTransaction != log)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("An inner sub-transaction is still open.");
            }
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
