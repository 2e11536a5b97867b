// Stand-in for the host's Autodesk.Revit.DB.TransactionGroup (RevitAPI): transactions that are kept or
// rolled back together.
using System;

namespace Autodesk.Revit.DB
{
    public class TransactionGroup : IDisposable
    {
        private readonly Document document;
        private string name;
        private TransactionStatus status = TransactionStatus.Uninitialized;
        private TransactionLog log;

        public TransactionGroup(Document document)
            : this(document, string.Empty)
        {
        }

        public TransactionGroup(Document document, string name)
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
            if (status == TransactionStatus.Started)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The group has already been started.");
            }
            if (document.ActiveTransaction != null)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("A transaction is open in the document.");
            }
            log = new TransactionLog(document, document.OpenGroup);
            document.OpenGroup = log;
            status = TransactionStatus.Started;
            return status;
        }

        public TransactionStatus Start(string name)
        {
            SetName(name);
            return Start();
        }

        public TransactionStatus Commit()
        {
            EnsureOpen();
            log.MergeIntoParent();
            Close();
            status = TransactionStatus.Committed;
            return status;
        }

        /// <summary>
        /// Plain Commit here, whereas Revit's Assimilate also merges the group's transactions into
        /// one undo entry that carries the group's name.
        /// </summary>
        public TransactionStatus Assimilate()
        {
            Commit();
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

        private void EnsureOpen()
        {
            if (status != TransactionStatus.Started)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The group has not been started.");
            }
            if (document.ActiveTransaction != null || document.OpenGroup != log)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("A transaction or inner group is still open.");
            }
        }

        private void Close()
        {
            document.OpenGroup = log.Parent;
            log = null;
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started && document.OpenGroup == log && document.ActiveTransaction == null)
            {
                RollBack();
            }
        }
    }
}
