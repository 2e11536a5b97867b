/*
 * Base view model for modeless Revit tools that pick elements and commit changes. Derived classes
 * override the empty Pick*, SingleLoop and Commit hooks. Each Try* wrapper raises its Is* flag,
 * runs the hook and clears the flag in finally, and the Can* checks read those flags. Exceptions
 * from the hooks go to Diagnostic with IfAnswerMsg set false. The exception is
 * CannotPickException, which TryLoop catches to ask the user whether to keep looping. TryCommit
 * wraps Commit in a single Revit transaction.
 */
using System;
using System.Text;
using System.Windows;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Common;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

using RevitCommon;

namespace UiCommon
{
    /// <summary>
    /// 在Modeless协助命令下进行拾取的视图模型基类
    /// </summary>
    public class ModelessLooper : ObservableObject
    {
        /// <summary>
        /// 当命令直接抛出异常时，是否询问用户
        /// </summary>
        public bool IfAnswerMsg
        {
            get => ifAnswerMsg;
            // Set comes from the MvvmLight ObservableObject and raises PropertyChanged only when
            // the new value differs from the stored one.
            set => Set(() => IfAnswerMsg, ref ifAnswerMsg, value);
        }
        /// <summary>
        /// TryInvoke and TryCommit write it false before each Diagnostic call and true afterward,
        /// so any value set earlier is replaced by true once an error has been handled.
        /// </summary>
        private bool ifAnswerMsg;

        /// <summary>
        /// 管理的视图是否打开
        /// </summary>
        public bool IsViewAlive { get => isViewAlive; set => Set(() => IsViewAlive, ref isViewAlive, value); }
        /// <summary>
        /// TryLoop reads this on entry and returns at once when it is false.
        /// </summary>
        private bool isViewAlive;

        /// <summary>
        /// 是否正在进行指令循环
        /// </summary>
        protected bool IsLooping { get => isLooping ; set => Set(() => IsLooping, ref isLooping , value); }
        /// <summary>
        /// TryLoop holds this true for its whole run, and CanRaiseLoop returns false meanwhile, so
        /// a second loop is not raised on top of a running one.
        /// </summary>
        private bool isLooping;

        /// <summary>
        /// 循环指令拾取下一个元素
        /// </summary>
        protected bool LoopNext { get => loopNext; set => loopNext = value; }
        /// <summary>
        /// This drives the do-while in TryLoop. TryLoop sets it true on entry and false on exit, so
        /// this initial value is overwritten before the loop reads it, and an override of
        /// SingleLoop can clear it to end the loop.
        /// </summary>
        private bool loopNext = true;

        /// <summary>
        /// 指令重新拾取
        /// </summary>
        protected bool Repick { get => repick; set => repick = value; }
        /// <summary>
        /// TryLoop and every TryPick* wrapper clear this at the start and again in finally, so each
        /// run begins with it false.
        /// </summary>
        private bool repick;

        /// <summary>
        /// 是否正在单选
        /// </summary>
        public virtual bool IsPickingSingle { get => isPickingSingle; set => Set(() => IsPickingSingle, ref isPickingSingle, value); }
        private bool isPickingSingle;

        /// <summary>
        /// 是否正在多选
        /// </summary>
        public virtual bool IsPickingMulti { get => isPickingMulti; set => Set(() => IsPickingMulti, ref isPickingMulti, value); }
        private bool isPickingMulti;

        /// <summary>
        /// 是否正在选择引用
        /// </summary>
        public virtual bool IsPickingRefer { get => isPickingRefer; set => Set(() => IsPickingRefer, ref isPickingRefer, value); }
        private bool isPickingRefer;

        /// <summary>
        /// 是否正在选择主体
        /// </summary>
        public virtual bool IsPickingMain { get => isPickingMain; set => Set(() => IsPickingMain, ref isPickingMain, value); }
        private bool isPickingMain;

        /// <summary>
        /// 是否正在选择从属
        /// </summary>
        public virtual bool IsPickingSlave { get => isPickingSlave; set => Set(() => IsPickingSlave, ref isPickingSlave, value); }
        private bool isPickingSlave;

        /// <summary>
        /// 是否正在提交
        /// </summary>
        public virtual bool IsCommitting { get => isCommitting; set => Set(() => IsCommitting, ref isCommitting, value); }
        private bool isCommitting;

        /// <summary>
        /// 当前已提交的数量
        /// </summary>
        public int CommittedCount
        {
            get => committedCount;
            set => Set(() => CommittedCount, ref committedCount, value);
        }
        private int committedCount;

        /// <summary>
        /// 当前撤回过的数量
        /// </summary>
        public int CurrentCommitIndex
        {
            get => currentCommitIndex;
            set
            {
                // Only an upper bound is enforced: with CommittedCount 3, writing 3 succeeds and
                // writing 4 throws. Negative values pass, and lowering CommittedCount later does
                // not re-check the stored index.
                if (value > CommittedCount)
                    throw new InvalidOperationException($"{nameof(CurrentCommitIndex)} 的写入值大于 {CommittedCount}");
                Set(() => CurrentCommitIndex, ref currentCommitIndex, value);
            }
        }
        private int currentCommitIndex;

        /// <summary>
        /// 是否正在撤回或恢复
        /// </summary>
        public bool IsUndoingOrRedoing { get => isUndoingOrRedoing; set => Set(() => IsUndoingOrRedoing, ref isUndoingOrRedoing, value); }
        private bool isUndoingOrRedoing;

        /// <summary>
        /// 触发指令循环
        /// </summary>
        protected virtual void RaiseLoop()
        {
            // Hands TryLoop to ExternalEventHelper.Invoke as a callback that takes a
            // UIApplication, and the whole pick loop runs inside that callback.
            ExternalEventHelper.Invoke(TryLoop);
        }
        
        /// <summary>
        /// 能否触发线程循环
        /// </summary>
        protected bool CanRaiseLoop()
        {
            return !IsLooping;
        }

        /// <summary>
        /// 触发拾取一个元素
        /// </summary>
        protected virtual void RaisePickSingle()
        {
        }

        /// <summary>
        /// 能否触发单选
        /// </summary>
        protected virtual bool CanPickSingle()
        {
            // This is false while a single pick is running or a commit is in progress. The other
            // Can* checks follow the same rule with their own flag.
            return !IsPickingSingle && !IsCommitting;
        }

        /// <summary>
        /// 触发拾取多个元素
        /// </summary>
        protected virtual void RaisePickMulti()
        {
        }

        /// <summary>
        /// 能否触发多选
        /// </summary>
        protected virtual bool CanPickMulti()
        {
            return !IsPickingMulti && !IsCommitting;
        }

        /// <summary>
        /// 触发拾取引用
        /// </summary>
        protected virtual void RaisePickRefer()
        {
        }

        /// <summary>
        /// 能否触发拾取引用
        /// </summary>
        protected virtual bool CanPickRefer()
        {
            return !IsPickingRefer && !IsCommitting;
        }

        /// <summary>
        /// 触发拾取主体
        /// </summary>
        protected virtual void RaisePickMain()
        {
        }

        /// <summary>
        /// 能否触发
        /// </summary>
        protected virtual bool CanPickMain()
        {
            return !IsPickingMain && !IsCommitting;
        }

        /// <summary>
        /// 触发拾取从属
        /// </summary>
        protected virtual void RaisePickSlave()
        {
        }

        /// <summary>
        /// 能否触发
        /// </summary>
        protected virtual bool CanPickSlave()
        {
            return !IsPickingSlave && !IsCommitting;
        }

        /// <summary>
        /// 尝试执行命令
        /// </summary>
        /// <param name="uiApp"></param>
        /// <param name="action"></param>
        protected void TryInvoke(UIApplication uiApp, Action<UIApplication> action)
        {
            try
            {
                action.Invoke(uiApp);
            }
            catch (CannotPickException)
            {
                // CannotPickException leaves TryInvoke so the caller decides. In TryLoop it
                // reaches the catch that asks the user whether to continue.
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception is handed to Diagnostic and does not propagate. If
                // Diagnostic itself throws, IfAnswerMsg stays false.
                IfAnswerMsg = false;
                ex.Diagnostic();
                IfAnswerMsg = true;
            }
        }

        /// <summary>
        /// 循环指令拾取
        /// </summary>
        /// <param name="uiApp"></param>
        protected void TryLoop(UIApplication uiApp)
        {
            try
            {
                // Returning here still runs the finally block, which resets all three flags.
                if (!IsViewAlive) return;
                
                // The flags are reset before the first pass, so a false LoopNext or a true Repick
                // left by an earlier run cannot end or alter this one.
                IsLooping = true;
                LoopNext = true;
                Repick = false;

                // The loop repeats until LoopNext is false. An override of SingleLoop can clear
                // it, and the catch below clears it when the user does not choose OK.
                do
                {
                    try
                    {
                        TryInvoke(uiApp, SingleLoop);
                    }
                    catch
                    {
                        StringBuilder detailSB = new StringBuilder();
                        detailSB.AppendLine($"开启拾取操作错误");
                        // Cancel is the default button. OK keeps the loop going, while any other
                        // result stops it and sends CancelToView through the default Messenger.
                        var userResult = MessageBox.Show(detailSB.ToString(),
                        "是否继续", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);
                        if (userResult == MessageBoxResult.OK)
                        {
                            LoopNext = true;
                        }
                        else
                        {
                            LoopNext = false;
                            Messenger.Default.Send(MessageToken.CancelToView);
                        }
                    }
                } while (LoopNext);
            }
            finally
            {
                // This runs on every exit, including the early return and uncaught exceptions, so
                // IsLooping never stays true after the loop ends.
                IsLooping = false;
                LoopNext = false;
                Repick = false;
            }
        }

        /// <summary>
        /// 一次循环指令拾取
        /// </summary>
        /// <param name="uiApp"></param>
        protected virtual void SingleLoop(UIApplication uiApp)
        {
        }
        
        /// <summary>
        /// 尝试拾取一个元素
        /// <para/>触发
        /// </summary>
        /// <param name="uiApp"></param>
        protected void TryPickSingle(UIApplication uiApp)
        {
            try
            {
                // Every TryPick* wrapper follows the same shape: raise its flag, clear Repick, run
                // the hook through TryInvoke, then clear both in finally even when
                // CannotPickException escapes to the caller.
                IsPickingSingle = true;
                Repick = false;

                TryInvoke(uiApp, PickSingle);
            }
            finally
            {
                IsPickingSingle = false;
                Repick = false;
            }
        }

        /// <summary>
        /// 拾取一个元素
        /// </summary>
        /// <param name="uiApp"></param>
        protected virtual void PickSingle(UIApplication uiApp)
        {
        }

        /// <summary>
        /// 尝试拾取多个元素
        /// <para/>触发
        /// </summary>
        /// <param name="uiApp"></param>
        protected void TryPickMulti(UIApplication uiApp)
        {
            try
            {
                IsPickingMulti = true;
                Repick = false;

                TryInvoke(uiApp, PickMulti);
            }
            finally
            {
                IsPickingMulti = false;
                Repick = false;
            }
        }

        /// <summary>
        /// 拾取多个元素
        /// </summary>
        /// <param name="uiApp"></param>
        protected virtual void PickMulti(UIApplication uiApp)
        {
        }

        /// <summary>
        /// 尝试拾取引用
        /// <para/>触发
        /// </summary>
        /// <param name="uiApp"></param>
        protected void TryPickRefer(UIApplication uiApp)
        {
            try
            {
                IsPickingRefer = true;
                Repick = false;
        
                TryInvoke(uiApp, PickRefer);
            }
            finally
            {
                IsPickingRefer = false;
                Repick = false;
            }
        }

        /// <summary>
        /// 拾取引用
        /// </summary>
        /// <param name="uiApp"></param>
        protected virtual void PickRefer(UIApplication uiApp)
        {
        }

        /// <summary>
        /// 尝试拾取主体
        /// <para/>触发
        /// </summary>
        /// <param name="uiApp"></param>
        protected void TryPickMain(UIApplication uiApp)
        {
            try
            {
                IsPickingMain= true;
                Repick = false;

                TryInvoke(uiApp, PickMain);
            }
            finally
            {
                IsPickingMain = false;
                Repick = false;
            }
        }

        /// <summary>
        /// 拾取主体
        /// </summary>
        /// <param name="uiApp"></param>
        protected virtual void PickMain(UIApplication uiApp)
        {
        }

        /// <summary>
        /// 尝试拾取从属
        /// <para/>触发
        /// </summary>
        /// <param name="uiApp"></param>
        protected void TryPickSlave(UIApplication uiApp)
        {
            try
            {
                IsPickingSlave = true;
                Repick= false;

                TryInvoke(uiApp, PickSlave);
            }
            finally
            {
                IsPickingSlave= false;
                Repick= false;
            }
        }

        /// <summary>
        /// 拾取从属
        /// </summary>
        /// <param name="uiApp"></param>
        protected virtual void PickSlave(UIApplication uiApp)
        {
        }

        /// <summary>
        /// 尝试提交文档更改
        /// <para/>触发
        /// </summary>
        /// <param name="uiApp"></param>
        protected void TryCommit(UIApplication uiApp)
        {
            // This is null when there is no active UI document. The transaction is then null too,
            // and a using block accepts a null resource.
            var doc = uiApp.ActiveUIDocument?.Document;

            using (var trans = (doc == null) ? null : new Transaction(doc))
            {
                try
                {
                    IsCommitting = true;

                    // This check runs before doc is dereferenced, so a session with no open
                    // documents reports this message.
                    if (uiApp.Application.Documents.IsEmpty)
                        throw new InvalidOperationException("没有打开任何工程文档。");
                    if (doc.IsReadOnly)
                        throw new DocReadOnlyException(doc);
                    // A modifiable document is already inside an open transaction or edit state,
                    // so starting a new transaction is refused before Start is called.
                    if (doc.IsModifiable)
                        throw new DocModifiableException();

                    try
                    {
                        trans.Start("提交文档更改");
                        
                        Commit(uiApp, trans);

                        // Commit may commit or roll back the transaction itself, leaving
                        // HasStarted false, and then this outer commit is skipped. If Commit
                        // throws, control jumps to the outer catch and the using disposes the
                        // transaction uncommitted.
                        if (trans.HasStarted())
                            trans.Commit();
                    }
                    catch
                    {
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    // Failures from the checks above and from Commit all end here, and
                    // IsCommitting is cleared in finally whichever path is taken.
                    IfAnswerMsg = false;
                    ex.Diagnostic();
                    IfAnswerMsg = true;
                }
                finally
                {
                    IsCommitting = false;
                }
            }
        }

        /// <summary>
        /// 执行操作
        /// </summary>
        /// <param name="uiApp"></param>
        /// <param name="trans"></param>
        protected virtual void Commit(UIApplication uiApp, Transaction trans)
        {
        }
    }
}
