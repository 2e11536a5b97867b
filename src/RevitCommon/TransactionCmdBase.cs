/*
 * Adds document checks in front of a command, so that it runs only when a document is open,
 * writable and not already inside a transaction. When a check fails it writes a reason into msg,
 * and CommandBase then returns Failed and shows that reason.
 */
using Autodesk.Revit.DB;
using System.IO;
using System.Runtime.CompilerServices;

namespace RevitCommon
{
    /// <summary>
    /// 执行前检查能否开启<see cref="Transaction"/>的<see cref="CommandBase"/>基类。
    /// <para>仅在有打开的文档、文档不是只读且尚未开启事务时才执行。</para>
    /// </summary>
    public abstract class TransactionCmdBase : CommandBase
    {
        #region Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool CanExecute(ref string msg)
        {
            if (Aid.App.Documents.IsEmpty)
            {
                msg = "没有任何打开的文档";
                return false;
            }

            if (Aid.Doc.IsReadOnly)
            {
                msg = Path.GetFileName(Aid.Doc.PathName + " 文档是只读的，不能开启事务。");
                return false;
            }

            // IsModifiable is true while a transaction is open on the document, so a further
            // transaction could not be started.
            if (Aid.Doc.IsModifiable)
            {
                msg = Path.GetFileName(Aid.Doc.PathName + " 文档已经开启了事务，不能重复开启事务。");
                return false;
            }

            return true;
        }
        #endregion
    }
}
