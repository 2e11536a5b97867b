/*
 * Provides a base view model for Revit windows that run a repeated element-picking loop. Loaded
 * and Unloaded set up and tear down message subscriptions, the category selection and a
 * DocumentChanged handler. A subclass overrides Init, Reset, HandleMsg, HandleKeyUp and the empty
 * SingleLoop, Pick* and Commit hooks; the Try* wrappers set a busy flag, call the hook and clear
 * the flag in finally. The Can* predicates read those flags, so commands stay disabled while a
 * pick or commit runs. The DocumentChanged handler counts commits and tracks the undo position,
 * which gates undo and redo and restarts the loop after them.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;

using Common;
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using MvvmDialogs;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using RevitCommon;
using System.Windows.Forms;
using System.Text;

namespace UiCommon
{
    /// <summary>
    /// Abstract base: a subclass must implement Init, Reset, HandleMsg and HandleKeyUp, and
    /// overrides only the empty virtual hooks it needs.
    /// </summary>
    public abstract class NaiveVmBase : ViewModelBase
    {
        /// <summary>
        /// Builds the log prefix from the runtime type, so a derived class named PipeVm gets
        /// "&lt;PipeVm&gt;: "; every Logger.Debug call in this class prepends it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] protected NaiveVmBase() { className = "<" + GetType().Name + ">: "; }

        #region 属性
        protected string CLASS_NAME { [MethodImpl(MethodImplOptions.NoInlining)] get => className; }

        /// <summary>
        /// 用户界面是否活跃？为了保证功能流程正确执行，从界面加载到界面关闭期间，均为活跃态。
        /// </summary>
        public bool IsViewAlive { get => isViewAlive; protected set => isViewAlive = value; }

        /// <summary>
        /// Flag set of selected MEP categories. The setter acts only on a real change: it raises
        /// PropertyChanged and then runs CategoriesChangedCmd, which writes the flags back to
        /// Workspace.GuiConfig; assigning the same value does nothing.
        /// </summary>
        public MepCategory MepCategories
        {
            get => mepCategories;
            set
            {
                if (mepCategories != value)
                {
                    Set(() => MepCategories, ref mepCategories, value);
                    CategoriesChangedCmd.Execute(null);
                }
            }
        }
        /// <summary>
        /// True only while TryLoop runs; CanRaiseLoop reads it so a second loop cannot start on top
        /// of a running one.
        /// </summary>
        protected bool IsLooping { get => isLooping; set => Set(() => IsLooping, ref isLooping, value); }
        /// <summary>
        /// LoopNext and Repick carry no change notification; the loop and the pick hooks read and
        /// write them directly, and TryLoop's do-while tests only LoopNext.
        /// </summary>
        protected bool LoopNext { get => loopNext; set => loopNext = value; }
        protected bool Repick { get => repick; set => repick = value; }
        /// <summary>
        /// In this class each picking flag is true only for the duration of its Try* wrapper and
        /// disables its own Raise command through the matching Can* predicate.
        /// </summary>
        public virtual bool IsPickingSingle { get => isPickingSingle; set => Set(() => IsPickingSingle, ref isPickingSingle, value); }
        public virtual bool IsPickingMulti { get => isPickingMulti; set => Set(() => IsPickingMulti, ref isPickingMulti, value); }
        public virtual bool IsPickingRefer { get => isPickingRefer; set => Set(() => IsPickingRefer, ref isPickingRefer, value); }
        public virtual bool IsPickingMain { get => isPickingMain; set => Set(() => IsPickingMain, ref isPickingMain, value); }
        public virtual bool IsPickingSlave { get => isPickingSlave; set => Set(() => IsPickingSlave, ref isPickingSlave, value); }
        /// <summary>
        /// True while TryCommit runs; the base category, loop and pick predicates all return false
        /// during that time, while the undo and redo predicates ignore it.
        /// </summary>
        public virtual bool IsCommitting { get => isCommitting; set => Set(() => IsCommitting, ref isCommitting, value); }
        /// <summary>
        /// Number of transactions that undo or redo can reach in this session, driven by
        /// CommitMonitor and reset to 0 by Loaded and Unloaded.
        /// </summary>
        public int CommittedCount { get => committedCount; set => Set(() => CommittedCount, ref committedCount, value); }
        /// <summary>
        /// Position within the committed transactions: 0 means all undone, CommittedCount means
        /// none undone. Writes above CommittedCount throw, which is why CommitMonitor always raises
        /// the count before the index.
        /// </summary>
        public int CurrentCommitIndex
        {
            get => currentCommitIndex;
            set
            {
                if (value > CommittedCount) throw new InvalidOperationException($"{ nameof(CurrentCommitIndex)} 的写入值大于 { CommittedCount}");
                Set(() => CurrentCommitIndex, ref currentCommitIndex, value);
            }
        }
        /// <summary>
        /// 撤销操作和重做操作会激发<see cref="Autodesk.Revit.ApplicationServices.Application.DocumentChanged"/>事件。
        /// 通过此属性，撤销或重做完成后重新开启拾取循环。
        /// </summary>
        public bool IsUndoingOrRedoing { get => isUndoingOrRedoing; set => Set(() => IsUndoingOrRedoing, ref isUndoingOrRedoing, value); }

        /// <summary>
        /// Lifecycle event names and their matching command property names, exposed as static
        /// strings.
        /// </summary>
        public static string N_LOADED { [MethodImpl(MethodImplOptions.NoInlining)] get => nLoaded; }
        public static string N_LOADED_CMD { [MethodImpl(MethodImplOptions.NoInlining)] get => nLoadedCmd; }
        public static string N_CONTENT_RENDERED { [MethodImpl(MethodImplOptions.NoInlining)] get => nContentRendered; }
        public static string N_CONTENT_RENDERED_CMD { [MethodImpl(MethodImplOptions.NoInlining)] get => nContentRenderedCmd; }
        public static string N_CLOSING { [MethodImpl(MethodImplOptions.NoInlining)] get => nClosing; }
        public static string N_CLOSING_CMD { [MethodImpl(MethodImplOptions.NoInlining)] get => nClosingCmd; }
        public static string N_CLOSED { [MethodImpl(MethodImplOptions.NoInlining)] get => nClosed; }
        public static string N_CLOSED_CMD { [MethodImpl(MethodImplOptions.NoInlining)] get => nClosedCmd; }
        public static string N_UNLOADED { [MethodImpl(MethodImplOptions.NoInlining)] get => nUnloaded; }
        public static string N_UNLOADED_CMD { [MethodImpl(MethodImplOptions.NoInlining)] get => nUnloadedCmd; }
        #endregion

        #region 属性字段
        /// <summary>
        /// Log prefix, fixed once in the constructor.
        /// </summary>
        private readonly string className;

        private static readonly string nLoaded = "Loaded";
        private static readonly string nLoadedCmd = "LoadedCmd";
        private static readonly string nContentRendered = "ContentRendered";
        private static readonly string nContentRenderedCmd = "ContentRenderedCmd";
        private static readonly string nClosing = "Closing";
        private static readonly string nClosingCmd = "ClosingCmd";
        private static readonly string nClosed = "Closed";
        private static readonly string nClosedCmd = "ClosedCmd";
        private static readonly string nUnloaded = "Unloaded";
        private static readonly string nUnloadedCmd = "UnloadedCmd";

        /// <summary>
        /// Set true at the end of Loaded and false at the end of Unloaded; TryLoop and
        /// BreakAndReloopAsync do nothing while it is false.
        /// </summary>
        private bool isViewAlive;
        /// <summary>
        /// Starting value until Loaded replaces it from the saved checkbox settings.
        /// </summary>
        private MepCategory mepCategories = MepCategory.RegularMep;
        private bool isLooping;
        /// <summary>
        /// Starts true; TryLoop sets it true again at the start of every loop anyway.
        /// </summary>
        private bool loopNext = true;
        private bool repick;
        private bool isPickingSingle;
        private bool isPickingMulti;
        private bool isPickingRefer;
        private bool isPickingMain;
        private bool isPickingSlave;
        private bool isCommitting;
        private int committedCount;
        private int currentCommitIndex;
        private bool isUndoingOrRedoing;

        private RelayCommand loadedCmd;
        private RelayCommand contentRenderedCmd;
        private RelayCommand closingCmd;
        private RelayCommand closedCmd;
        private RelayCommand unloadedCmd;
        private RelayCommand naiveUndoCmd;
        private RelayCommand naiveRedoCmd;
        private RelayCommand categoriesChangedCmd;
        private RelayCommand raiseLoopCmd;
        private RelayCommand raisePickSingleCmd;
        private RelayCommand raisePickMultiCmd;
        private RelayCommand raisePickReferCmd;
        private RelayCommand raisePickMainCmd;
        private RelayCommand raisePickSlaveCmd;
        #endregion

        #region 命令
        /// <summary>
        /// Each command is created on first access and the same instance is returned afterwards, so
        /// bindings and the Execute calls in this class share one command.
        /// </summary>
        public RelayCommand LoadedCmd => loadedCmd ?? (loadedCmd = new RelayCommand(Loaded));
        public RelayCommand ContentRenderedCmd => contentRenderedCmd ?? (contentRenderedCmd = new RelayCommand(ContentRendered));
        public RelayCommand ClosingCmd => closingCmd ?? (closingCmd = new RelayCommand(Closing));
        public RelayCommand ClosedCmd => closedCmd ?? (closedCmd = new RelayCommand(Closed));
        public RelayCommand UnloadedCmd => unloadedCmd ?? (unloadedCmd = new RelayCommand(Unloaded));
        public RelayCommand NaiveUndoCmd => naiveUndoCmd ?? (naiveUndoCmd = new RelayCommand(NaiveUndo, CanNaiveUndo));
        public RelayCommand NaiveRedoCmd => naiveRedoCmd ?? (naiveRedoCmd = new RelayCommand(NaiveRedo, CanNaiveRedo));
        public RelayCommand CategoriesChangedCmd => categoriesChangedCmd ?? (categoriesChangedCmd = new RelayCommand(CategoriesChanged, CanCategoriesChanged));
        public RelayCommand RaiseLoopCmd => raiseLoopCmd ?? (raiseLoopCmd = new RelayCommand(RaiseLoop, CanRaiseLoop));
        public RelayCommand RaisePickSingleCmd => raisePickSingleCmd ?? (raisePickSingleCmd = new RelayCommand(RaisePickSingle, CanPickSingle));
        public RelayCommand RaisePickMultiCmd => raisePickMultiCmd ?? (raisePickMultiCmd = new RelayCommand(RaisePickMulti, CanPickMulti));
        public RelayCommand RaisePickReferCmd => raisePickReferCmd ?? (raisePickReferCmd = new RelayCommand(RaisePickRefer, CanPickRefer));
        public RelayCommand RaisePickMainCmd => raisePickMainCmd ?? (raisePickMainCmd = new RelayCommand(RaisePickMain, CanPickMain));
        public RelayCommand RaisePickSlaveCmd => raisePickSlaveCmd ?? (raisePickSlaveCmd = new RelayCommand(RaisePickSlave, CanPickSlave));
        #endregion

        #region 抽象动作
        /// <summary>
        /// 初始化
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] protected abstract void Init();
        /// <summary>
        /// 置空
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] protected abstract void Reset();
        /// <summary>
        /// 处理消息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] protected abstract void HandleMsg(MessageToken mt);
        /// <summary>
        /// 处理按键
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] protected abstract void HandleKeyUp(KeyEventArgs e);
        #endregion

        #region 监视撤销和重做
        [MethodImpl(MethodImplOptions.NoInlining)] private void AttachCommitMonitor(UIApplication uiApp)
        {
            var ce = new CmdAid(uiApp);
            ce.App.DocumentChanged -= CommitMonitor;
            ce.App.DocumentChanged += CommitMonitor;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] private void DetachCommitMonitor(UIApplication uiApp)
        {
            var ce = new CmdAid(uiApp);
            ce.App.DocumentChanged -= CommitMonitor;
        }

        /// <summary>
        /// 上一次<see cref="Autodesk.Revit.ApplicationServices.Application.DocumentChanged"/>事件关联的<see cref="Autodesk.Revit.DB.Events.DocumentChangedEventArgs.Operation"/>属性值。
        /// </summary>
        private Autodesk.Revit.DB.Events.UndoOperation? UndoOperation
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => undoOperation;
            [MethodImpl(MethodImplOptions.NoInlining)] set => undoOperation = value;
        }

        /// <summary>
        /// 提交、撤销、重做事务时，监听<see cref="Autodesk.Revit.ApplicationServices.Application.DocumentChanged"/>事件，
        /// 记录已提交次数与当前提交位置；撤销或重做后重新开启拾取循环。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CommitMonitor(object sender, DocumentChangedEventArgs args)
        {
            var uo = args.Operation;

            switch (uo)
            {
                // Worked example: after two plain commits the count and index are 2 and 2; a third
                // commit, or the very first one when UndoOperation is null, makes them 3 and 3.
                case Autodesk.Revit.DB.Events.UndoOperation.TransactionCommitted:
                    switch (UndoOperation)
                    {
                        case null:
                        case Autodesk.Revit.DB.Events.UndoOperation.TransactionCommitted:
                            CommittedCount++;
                            CurrentCommitIndex++;
                            break;
                        //把撤销重做作为提交模式的话，就会一直首先激发当前模式的【前一种】模式。所以需要下面的检测。
                        case Autodesk.Revit.DB.Events.UndoOperation.TransactionRedone:
                        case Autodesk.Revit.DB.Events.UndoOperation.TransactionUndone:
                            // A commit right after an undo or redo drops the redo tail: with count
                            // 3 and index 1 after two undos, the new commit gives count 2 and
                            // index 2. The count is set first so the index write passes the range
                            // check in CurrentCommitIndex.
                            CommittedCount = CurrentCommitIndex + 1;
                            CurrentCommitIndex++;
                            break;
                        default:
                            break;
                    }
                    break;
                // Redo moves the position forward. If NaiveRedo started it, the flag is cleared
                // and RaiseLoopCmd runs, which starts the loop only if CanRaiseLoop allows it.
                case Autodesk.Revit.DB.Events.UndoOperation.TransactionRedone:
                    CurrentCommitIndex++;
                    if (IsUndoingOrRedoing)
                    {
                        IsUndoingOrRedoing = !IsUndoingOrRedoing;
                        RaiseLoopCmd.Execute(null);
                    }
                    break;
                // Undo moves the position back; the same flag reset and loop restart apply when
                // NaiveUndo started it.
                case Autodesk.Revit.DB.Events.UndoOperation.TransactionUndone:
                    CurrentCommitIndex--;
                    if (IsUndoingOrRedoing)
                    {
                        IsUndoingOrRedoing = !IsUndoingOrRedoing;
                        RaiseLoopCmd.Execute(null);
                    }
                    break;
                default:
                    break;
            }

            // Runs after the first switch so that switch saw the previous operation rather than
            // this one; operations other than the three listed leave the record unchanged.
            switch (args.Operation)
            {
                //只记录提交、撤销、重做三种操作。
                case Autodesk.Revit.DB.Events.UndoOperation.TransactionCommitted:
                case Autodesk.Revit.DB.Events.UndoOperation.TransactionUndone:
                case Autodesk.Revit.DB.Events.UndoOperation.TransactionRedone:
                    UndoOperation = args.Operation; break;
            }
        }

        /// <summary>
        /// Null until the first recorded operation and reset to null by Loaded and Unloaded, so the
        /// first commit of a session is counted as a plain commit.
        /// </summary>
        private Autodesk.Revit.DB.Events.UndoOperation? undoOperation;


        #endregion

        #region 命令动作实现
        /// <summary>
        /// Order matters: Init runs before messages are subscribed, the category flags come from
        /// the saved GUI settings, counters are cleared before the DocumentChanged handler is
        /// attached, and IsViewAlive is set last.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Loaded()
        {
            Init();

            RegMsg();

            // Combines the four checkboxes into flags; duct and pipe checked gives Duct | Pipe,
            // none checked gives None. Assigning it runs CategoriesChanged only when it differs
            // from the current value.
            var cb = MepCategory.None;
            if (Workspace.GuiConfig.MepDuctIsChecked) cb |= MepCategory.Duct;
            if (Workspace.GuiConfig.MepPipeIsChecked) cb |= MepCategory.Pipe;
            if (Workspace.GuiConfig.MepCableTrayIsChecked) cb |= MepCategory.CableTray;
            if (Workspace.GuiConfig.MepConduitIsChecked) cb |= MepCategory.Conduit;
            MepCategories = cb;

            CommittedCount = 0;
            CurrentCommitIndex = 0;
            UndoOperation = null;
            // AttachCommitMonitor needs a UIApplication, so it is passed to
            // ExternalEventHelper.Invoke rather than called directly.
            ExternalEventHelper.Invoke(AttachCommitMonitor);


            IsViewAlive = true;
        }

        /// <summary>
        /// 所有的控件UI都被更新后被动激发的事件。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] protected virtual void ContentRendered() { /* 无操作，重写执行。*/ }
        [MethodImpl(MethodImplOptions.NoInlining)] protected virtual void Closing() { /* 无操作，重写执行。*/ }
        [MethodImpl(MethodImplOptions.NoInlining)] protected virtual void Closed() { /* 无操作，重写执行。*/ }

        /// <summary>
        /// Reverses Loaded: unsubscribes messages before Reset, clears the commit tracking,
        /// detaches the DocumentChanged handler and marks the view dead, which keeps TryLoop and
        /// BreakAndReloopAsync from starting a loop. Unlike Loaded it is not virtual.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void Unloaded()
        {
            UnregMsg();
            Reset();

            CommittedCount = 0;
            CurrentCommitIndex = 0;
            UndoOperation = null;
            ExternalEventHelper.Invoke(DetachCommitMonitor);


            IsViewAlive = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void NaiveUndo()
        {
            /*
             * 当有Revit事务激活时，Revit禁止任何模态窗体消息循环。
             * 这里，撤销后开启新的拾取循环。
             */
            PickingTracker.CancelPickingAndUndo();
            // Set after the undo request; CommitMonitor clears it on the matching
            // TransactionUndone event and raises the loop again.
            IsUndoingOrRedoing = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool CanNaiveUndo()
        {
            // Enabled only during picking and when a commit can be undone: with count 3, indexes 1
            // to 3 allow undo and index 0 does not.
            return PickingTracker.IsPicking
                   && CurrentCommitIndex >= 1 && CurrentCommitIndex <= CommittedCount;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void NaiveRedo()
        {
            PickingTracker.CancelPickingAndRedo();
            // Set after the redo request; CommitMonitor clears it on the matching
            // TransactionRedone event and raises the loop again.
            IsUndoingOrRedoing = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool CanNaiveRedo()
        {
            // Enabled only during picking and when an undone commit remains: with count 3, indexes
            // 0 to 2 allow redo and index 3 does not.
            return PickingTracker.IsPicking
                    && CurrentCommitIndex >= 0 && CurrentCommitIndex < CommittedCount;
        }

        /// <summary>
        /// 设置<see cref="MepCategory"/>属性值为RadioButton控件的显示属性值。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void CategoriesChanged()
        {
            // Each flag maps to its checkbox, set giving true and cleared giving false;
            // PickingTracker then continues picking. RelayCommand.Execute checks
            // CanCategoriesChanged first, so while committing the property still changes but this
            // write-back is skipped.
            if (MepCategories.HasFlag(MepCategory.Duct)) Workspace.GuiConfig.MepDuctIsChecked = true;
            else Workspace.GuiConfig.MepDuctIsChecked = false;
            if (MepCategories.HasFlag(MepCategory.Pipe)) Workspace.GuiConfig.MepPipeIsChecked = true;
            else Workspace.GuiConfig.MepPipeIsChecked = false;
            if (MepCategories.HasFlag(MepCategory.CableTray)) Workspace.GuiConfig.MepCableTrayIsChecked = true;
            else Workspace.GuiConfig.MepCableTrayIsChecked = false;
            if (MepCategories.HasFlag(MepCategory.Conduit)) Workspace.GuiConfig.MepConduitIsChecked = true;
            else Workspace.GuiConfig.MepConduitIsChecked = false;
            PickingTracker.ContinuePicking();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool CanCategoriesChanged() { return !IsCommitting; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void RaiseLoop()
        {
            // TryLoop matches the Action<UIApplication> that ExternalEventHelper.Invoke takes, so
            // the loop receives the UIApplication from there.
            Logger.Debug(CLASS_NAME + " 开始引发 TryLoop 外部事件");
            ExternalEventHelper.Invoke(this.TryLoop);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool CanRaiseLoop() { return !IsLooping && !IsCommitting; }

        /// <summary>
        /// Empty by default; a subclass overrides the Raise* methods it uses, and each paired Can*
        /// predicate disables the command while its own pick flag is set or a commit runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] protected virtual void RaisePickSingle() { /* 抽象方法，空操作*/ }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool CanPickSingle() { return !IsPickingSingle && !IsCommitting; }

        [MethodImpl(MethodImplOptions.NoInlining)] protected virtual void RaisePickMulti() { /* 抽象方法，空操作*/ }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool CanPickMulti() { return !IsPickingMulti && !IsCommitting; }

        [MethodImpl(MethodImplOptions.NoInlining)] protected virtual void RaisePickRefer() { /* 抽象方法，空操作*/ }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool CanPickRefer() { return !IsPickingRefer && !IsCommitting; }


        [MethodImpl(MethodImplOptions.NoInlining)] protected virtual void RaisePickMain() { /* 抽象方法，空操作*/ }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool CanPickMain() { return !IsPickingMain && !IsCommitting; }

        [MethodImpl(MethodImplOptions.NoInlining)] protected virtual void RaisePickSlave() { /* 抽象方法，空操作*/ }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool CanPickSlave() { return !IsPickingSlave && !IsCommitting; }
        #endregion

        #region 拾取操作
        /// <summary>
        /// Runs a hook and absorbs its failure, except CannotPickException, which is rethrown so
        /// TryLoop's catch can ask the user whether to go on. Other exceptions go to
        /// DiagnosticUtils with message subscriptions removed, so HandleMsg and HandleKeyUp receive
        /// nothing meanwhile; then they are resubscribed and the caller continues as if the hook
        /// had returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void TryInvoke(UIApplication uiApp, Action<UIApplication> action)
        {
            try
            {
                action(uiApp);
            }
            catch (CannotPickException)
            {
                throw;
            }
            catch (Exception ex)
            {
                UnregMsg();
                DiagnosticUtils.Diagnostic(ex);
                RegMsg();
            }
        }

        #region 死循环操作
        /// <summary>
        /// Runs SingleLoop repeatedly while LoopNext stays true. Each pass goes through TryInvoke,
        /// so an ordinary error ends that pass without ending the loop; only a rethrown exception
        /// reaches the catch below. The finally clears IsLooping, LoopNext and Repick on every
        /// exit, so CanRaiseLoop allows a new loop afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void TryLoop(UIApplication uiApp)
        {
            try
            {
                // Checked once on entry; after that only LoopNext decides whether another pass
                // runs.
                if (IsViewAlive)
                {
                    /*
                     * Loop变量仅用作指示一个循环正在进行，但是实际上真正的执行循环的迹象决定于Repick和LoopNext这两个变量。
                     * 在刚开始Loop的时候，Repick与LoopNext设置为false和true。
                     * 子函数应设置Repick为true以获得重复，或者[同时设置Repick和LoopNext为false]以终止循环，或者仅设置LoopNext为false。
                     */
                    IsLooping = true;
                    LoopNext = true;
                    Repick = false;

                    do
                    {
                        try
                        {
                            TryInvoke(uiApp, SingleLoop);
                        }
                        catch
                        {
                            // OK/Cancel prompt with Cancel as the default: OK runs another pass,
                            // Cancel ends the loop and sends CancelToView to the view.
                            var sb = new StringBuilder();
                            sb.AppendLine("开启拾取操作错误");
                            var mr = System.Windows.MessageBox.Show(sb.ToString(), "是否继续", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);
                            if (mr == MessageBoxResult.OK)
                            {
                                // 忽略错误模态框不显示，设置LoopNext为true，此外没有操作。
                                LoopNext = true;
                            }
                            else//mr == MessageBoxResult.Cancel
                            {
                                //关闭模态框并不能得到LoopNext为false，因此发送消息。
                                LoopNext = false;
                                Messenger.Default.Send(MessageToken.CancelToView);
                            }
                        }
                    }
                    while (LoopNext);
                }
            }
            finally
            {
                IsLooping = false;
                LoopNext = false;
                Repick = false;
            }
        }

        /// <summary>
        /// One pass of the loop; an override sets Repick or LoopNext as the comment in TryLoop
        /// describes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void SingleLoop(UIApplication uiApp) { /* 抽象方法，空操作*/ }
        #endregion

        #region 单次的拾取操作
        /// <summary>
        /// Sets IsPickingSingle for the duration of PickSingle so CanPickSingle disables its
        /// command, and clears Repick before and after; the finally also runs when a
        /// CannotPickException leaves TryInvoke.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void TryPickSingle(UIApplication uiApp)
        {
            try
            {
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void PickSingle(UIApplication uiApp) { /* 抽象方法，操作*/ }
        #endregion

        #region 多次拾取操作
        /// <summary>
        /// Same pattern as TryPickSingle, using IsPickingMulti and PickMulti.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void PickMulti(UIApplication uiApp) { /* 抽象方法，操作*/ }
        #endregion

        #region 参照管件连接件拾取操作
        /// <summary>
        /// Same pattern as TryPickSingle, using IsPickingRefer and PickRefer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void PickRefer(UIApplication uiApp) { /* 抽象方法，操作*/ }
        #endregion

        #region 主连接操作
        /// <summary>
        /// Same pattern as TryPickSingle, using IsPickingMain and PickMain.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void TryPickMain(UIApplication uiApp)
        {
            try
            {
                IsPickingMain = true;
                Repick = false;
                TryInvoke(uiApp, PickMain);
            }
            finally
            {
                IsPickingMain = false;
                Repick = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void PickMain(UIApplication uiApp) { /* 抽象方法，操作*/ }
        #endregion

        #region 支连接操作
        /// <summary>
        /// Same pattern as TryPickSingle, using IsPickingSlave and PickSlave.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void TryPickSlave(UIApplication uiApp)
        {
            try
            {
                IsPickingSlave = true;
                Repick = false;
                TryInvoke(uiApp, PickSlave);
            }
            finally
            {
                IsPickingSlave = false;
                Repick = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void PickSlave(UIApplication uiApp) { /* 抽象方法，操作*/ }
        #endregion
        #endregion

        #region 修改文档
        /// <summary>
        /// Opens one transaction on the active document, lets Commit work inside it and commits it
        /// if it is still open. Failures, including those from Commit, are reported through
        /// DiagnosticUtils with message subscriptions removed. IsCommitting stays true throughout,
        /// which disables the loop, pick and category commands.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void TryCommit(UIApplication uiApp)
        {
            var doc = uiApp.ActiveUIDocument?.Document;
            // trans is null when there is no active document; a using statement accepts a null
            // resource and simply skips disposal.
            using (var trans = (doc == null) ? null : new Transaction(doc))
            {
                try
                {
                    IsCommitting = true;

                    // Checks run in order: no open documents, a read-only document, then a
                    // document that is already modifiable, meaning a transaction is open and a new
                    // one could not start.
                    if (uiApp.Application.Documents.IsEmpty)
                        throw new InvalidOperationException("没有打开任何工程文档。");
                    if (doc.IsReadOnly) throw new DocReadOnlyException(doc);
                    if (doc.IsModifiable) throw new DocModifiableException();

                    try
                    {
                        trans.Start("提交文档更改");
                        Commit(uiApp, trans);
                        // Commit may end the transaction itself, so it is committed here only if
                        // still started; a transaction left uncommitted is rolled back when the
                        // using block disposes it.
                        if (trans.HasStarted()) trans.Commit();
                    }
                    catch
                    {
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    UnregMsg();
                    DiagnosticUtils.Diagnostic(ex);
                    RegMsg();
                }
                finally
                {
                    IsCommitting = false;
                }
            }
        }

        /// <summary>
        /// 抽象方法提交到Revit文档，再此文档中包含一个事务。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Commit(UIApplication uiApp, Transaction trans) { /* 抽象方法，操作*/ }
        #endregion

        #region 异步方法
        /// <summary>
        /// Clearing Repick and LoopNext makes a running TryLoop leave its do-while after the
        /// current pass. After waiting RevitNativeWindow.MAX_REDO_UNDO_WAIT milliseconds it raises
        /// the loop again if the view is still alive; RaiseLoopCmd does nothing while IsLooping or
        /// IsCommitting is still true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual async Task BreakAndReloopAsync()
        {
            Repick = false;
            LoopNext = false;

            Logger.Debug(CLASS_NAME + " Repick=false, LoopNext=false, " + string.Format("开始异步等待{0}毫秒", RevitNativeWindow.MAX_REDO_UNDO_WAIT));
            await Task.Delay((int)RevitNativeWindow.MAX_REDO_UNDO_WAIT);
            Logger.Debug(CLASS_NAME + " 异步等待结束");

            if (IsViewAlive)
            {
                RaiseLoopCmd.Execute(null); //IsViewAlive置true只在Loaded事件中设置。
            }
        }
        #endregion

        #region 消息传递
        /// <summary>
        /// Unregisters first so repeated calls, from Loaded and after each diagnostic in TryInvoke
        /// and TryCommit, do not add duplicate HandleMsg or HandleKeyUp handlers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void RegMsg()
        {
            //考虑反向注销消息
            Messenger.Default.Unregister<MessageToken>(this);
            Messenger.Default.Unregister<KeyEventArgs>(this);
            Messenger.Default.Unregister(this);

            //考虑正向注册消息
            Messenger.Default.Register<MessageToken>(this, HandleMsg);
            Messenger.Default.Register<KeyEventArgs>(this, HandleKeyUp);

            Logger.Debug(CLASS_NAME + "订阅消息 HandleMsg HandleKeyUp");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void UnregMsg()
        {
            // Removes the two typed registrations and then any remaining ones for this instance;
            // called from Unloaded and before each diagnostic.
            Messenger.Default.Unregister<MessageToken>(this);
            Messenger.Default.Unregister<KeyEventArgs>(this);
            Messenger.Default.Unregister(this);
            Logger.Debug(CLASS_NAME + "取消订阅消息");
        }
        #endregion
    }
}
