/*
 * Defines the base view model for modeless Revit tool windows built on MvvmLight. It ties window
 * lifecycle events to commands, and it runs picking, looping and committing work on a
 * UIApplication inside try/finally wrappers, which set and clear busy flags that the commands'
 * CanExecute checks read. Loaded calls Init, subscribes to MessageToken and KeyEventArgs messages,
 * and restores the MEP category flags from Workspace.GuiConfig; Unloaded unsubscribes and calls
 * Reset. Errors are shown with the subscriptions removed, then the subscriptions are restored.
 * Subclasses override the empty hooks (SingleLoop, PickSingle, Commit and the others) and supply
 * Init, Reset, HandleMsg and HandleKeyUp.
 */
using GalaSoft.MvvmLight.CommandWpf;
using RevitCommon;
using System;
using Autodesk.Revit.UI;
using System.Runtime.CompilerServices;
using CommandWpf = GalaSoft.MvvmLight.CommandWpf;
using System.Windows.Forms;
using System.Text;
using System.Windows;

using Autodesk.Revit.DB;
using Common;
using static UiCommon.MessageToken;
using UiCommon;
using GalaSoft.MvvmLight.Messaging;

namespace MainUi.ViewModel
{
    /// <summary>
    /// Derived view models must implement Init, Reset, HandleMsg and HandleKeyUp, and they override
    /// whichever pick, loop or commit hooks their window needs.
    /// </summary>
    public abstract class NaiveVmBase : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Prefix for log lines. It holds the runtime type's name, so a subclass named Foo logs as
        /// "&lt;Foo&gt;: ".
        /// </summary>
        protected string CLASS_NAME { get; }
        /// <summary>
        /// Each N_ pair holds a lifecycle event name and the name of the command property bound to
        /// it, e.g. "Loaded" and "LoadedCmd".
        /// </summary>
        public static string N_LOADED { get; } = "Loaded";
        public static string N_LOADED_CMD { get; } = "LoadedCmd";
        public static string N_CONTENT_RENDERED { get; } = "ContentRendered";
        public static string N_CONTENT_RENDERED_CMD { get; } = "ContentRenderedCmd";
        public static string N_CLOSING { get; } = "Closing";
        public static string N_CLOSING_CMD { get; } = "ClosingCmd";
        public static string N_CLOSED { get; } = "Closed";
        public static string N_CLOSED_CMD { get; } = "ClosedCmd";
        public static string N_UNLOADED { get; } = "Unloaded";
        public static string N_UNLOADED_CMD { get; } = "UnloadedCmd";

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected NaiveVmBase()
        {
            // This default stays in place only until Loaded replaces it with the flags read from
            // GuiConfig.
            mepCate = MepCategory.RegularMep;
            // LoopNext starts true, and TryLoop also sets it to true before each loop run, so this
            // value matters only to code that reads it before the first loop.
            LoopNext = true;
            CLASS_NAME = $"<{GetType().Name}>: ";
        }

        #region 需要通知界面属性

        private MepCategory mepCate;
        /// <summary>
        /// Bitwise MEP category selection bound to the UI. A real change raises PropertyChanged and
        /// then runs CategoriesChangedCmd.
        /// </summary>
        public MepCategory MepCategories
        {
            get
            {
                return mepCate;
            }
            set
            {
                // Assigning the current value again skips both the notification and the command,
                // so GuiConfig is not rewritten.
                if (mepCate != value)
                {
                    Set(() => MepCategories, ref mepCate, value);

                    // MvvmLight's RelayCommand.Execute checks CanExecute first. CategoriesChanged
                    // therefore runs only while a loop is active and no commit is in progress. The
                    // assignment made in Loaded does not write back to GuiConfig, because
                    // IsLooping is false at that point.
                    CategoriesChangedCmd.Execute(null);
                }
            }
        }

        private bool startLoop;
        /// <summary>
        /// 外部不能直接设置为True
        /// 只有Loop命令开始业务逻辑之后才会赋值为True
        /// </summary>
        protected bool IsLooping
        {
            get
            {
                return startLoop;
            }
            set
            {
                Set(() => IsLooping, ref startLoop, value);
            }
        }

        /// <summary>
        /// Loop的死循环判断依据
        /// </summary>
        protected bool LoopNext { get; set; }

        /// <summary>
        /// 单选或者连选的时候需要重选赋值为True
        /// 如果选中的构件被识别有误，重试会用到
        /// </summary>
        protected bool Repick { get; set; }

        private bool isPickingSingle;
        /// <summary>
        /// True while TryPickSingle is running. CanPickSingle reads it to disable the single-pick
        /// command during the pick.
        /// </summary>
        public virtual bool IsPickingSingle
        {
            get
            {
                return isPickingSingle;
            }
            set
            {
                Set(() => IsPickingSingle, ref isPickingSingle, value);
            }
        }

        private bool isPickingMulti;
        /// <summary>
        /// True while TryPickMulti runs. CanPickMulti reads it.
        /// </summary>
        public virtual bool IsPickingMulti
        {
            get
            {
                return isPickingMulti;
            }
            set
            {
                Set(() => IsPickingMulti, ref isPickingMulti, value);
            }
        }

        private bool isPickingRefer;
        /// <summary>
        /// True while TryPickRefer runs. CanPickRefer reads it.
        /// </summary>
        public virtual bool IsPickingRefer
        {
            get
            {
                return isPickingRefer;
            }
            set
            {
                Set(() => IsPickingRefer, ref isPickingRefer, value);
            }
        }

        private bool isPickingMain;
        /// <summary>
        /// True while TryPickMain runs. CanPickMain reads it.
        /// </summary>
        public virtual bool IsPickingMain
        {
            get
            {
                return isPickingMain;
            }
            set
            {
                Set(() => IsPickingMain, ref isPickingMain, value);
            }
        }

        private bool isPickingSlave;
        /// <summary>
        /// True while TryPickSlave runs. CanPickSlave reads it.
        /// </summary>
        public virtual bool IsPickingSlave
        {
            get
            {
                return isPickingSlave;
            }
            set
            {
                Set(() => IsPickingSlave, ref isPickingSlave, value);
            }
        }

        private bool isCommiting;
        /// <summary>
        /// 用来指示是否可以中途喊停指令
        /// 如BIM模型是否已经开始更改
        /// </summary>
        public virtual bool IsCommiting
        {
            get
            {
                return isCommiting;
            }
            set
            {
                Set(() => IsCommiting, ref isCommiting, value);
            }
        }
        #endregion

        #region 按钮绑定命令

        private RelayCommand loadedCmd;
        public CommandWpf.RelayCommand LoadedCmd
        {
            get
            {
                // Each command is created on first access and cached. The false argument is
                // MvvmLight's keepTargetAlive, so the command keeps only a weak reference to the
                // view model's method.
                return loadedCmd ?? (loadedCmd = new RelayCommand(Loaded, false));
            }
        }

        private RelayCommand contentRenderedCmd;
        public CommandWpf.RelayCommand ContentRenderedCmd
        {
            get
            {
                return contentRenderedCmd ?? (contentRenderedCmd = new RelayCommand(ContentRendered, false));
            }
        }

        private RelayCommand closingCmd;
        public CommandWpf.RelayCommand ClosingCmd
        {
            get
            {
                return closingCmd ?? (closingCmd = new RelayCommand(Closing, false));
            }
        }

        private RelayCommand closedCmd;
        public CommandWpf.RelayCommand ClosedCmd
        {
            get
            {
                return closedCmd ?? (closedCmd = new RelayCommand(Closed, false));
            }
        }

        private RelayCommand unloadedCmd;
        public CommandWpf.RelayCommand UnloadedCmd
        {
            get
            {
                return unloadedCmd ?? (unloadedCmd = new RelayCommand(Unloaded, false));
            }
        }

        private RelayCommand categoriesChangedCmd;
        public CommandWpf.RelayCommand CategoriesChangedCmd
        {
            get
            {
                // The command's CanExecute is CanCategoriesChanged, so category edits are accepted
                // only during a loop and outside a commit.
                return categoriesChangedCmd ?? (categoriesChangedCmd =
                    new RelayCommand(CategoriesChanged, CanCategoriesChanged, false));
            }
        }

        private RelayCommand raiseLoopCmd;
        public CommandWpf.RelayCommand RaiseLoopCmd
        {
            get
            {
                // CanRaiseLoop blocks starting a second loop while one is already running.
                return raiseLoopCmd ?? (raiseLoopCmd = 
                    new RelayCommand(RaiseLoop, CanRaiseLoop, false));
            }
        }

        private RelayCommand raisePickSingleCmd;
        public CommandWpf.RelayCommand RaisePickSingleCmd
        {
            get
            {
                // This pick command and the four after it share one pattern: the Raise method
                // starts the pick, and the Can method blocks it while the same pick is running or
                // while a commit is in progress.
                return raisePickSingleCmd ?? (raisePickSingleCmd = 
                    new RelayCommand(RaisePickSingle, CanPickSingle, false));
            }
        }

        private RelayCommand raisePickMultiCmd;
        public CommandWpf.RelayCommand RaisePickMultiCmd
        {
            get
            {
                return raisePickMultiCmd ?? (raisePickMultiCmd = 
                    new RelayCommand(RaisePickMulti, CanPickMulti, false));
            }
        }

        private RelayCommand raisePickReferCmd;
        public CommandWpf.RelayCommand RaisePickReferCmd
        {
            get
            {
                return raisePickReferCmd ?? (raisePickReferCmd = 
                    new RelayCommand(RaisePickRefer, CanPickRefer, false));
            }
        }

        private RelayCommand raisePickMainCmd;
        public CommandWpf.RelayCommand RaisePickMainCmd
        {
            get
            {
                return raisePickMainCmd ?? (raisePickMainCmd =
                    new RelayCommand(RaisePickMain, CanPickMain, false));
            }
        }

        private RelayCommand raisePickSlaveCmd;
        public CommandWpf.RelayCommand RaisePickSlaveCmd
        {
            get
            {
                return raisePickSlaveCmd ?? (raisePickSlaveCmd =
                    new RelayCommand(RaisePickSlave, CanPickSlave, false));
            }
        }
        #endregion

        #region 业务逻辑
        //------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected abstract void Init();

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Loaded()
        {
            // Init runs before RegMsg, so the subclass state is ready before any HandleMsg or
            // HandleKeyUp call arrives.
            Init();
            RegMsg();//接收UI命令

            // Builds the flag set from the four saved checkboxes. For example, with duct and pipe
            // checked and the other two cleared, the result is Duct|Pipe; with none checked, the
            // result is None.
            MepCategory mepCate = MepCategory.None;
            if (Workspace.GuiConfig.MepDuctIsChecked)
            {
                mepCate |= MepCategory.Duct;
            }
            if (Workspace.GuiConfig.MepPipeIsChecked)
            {
                mepCate |= MepCategory.Pipe;
            }
            if (Workspace.GuiConfig.MepCableTrayIsChecked)
            {
                mepCate |= MepCategory.CableTray;
            }
            if (Workspace.GuiConfig.MepConduitIsChecked)
            {
                mepCate |= MepCategory.Conduit;
            }
            MepCategories = mepCate;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected abstract void HandleMsg(MessageToken mt);

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void ContentRendered()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Closing()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Closed()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void Unloaded()
        {
            // Unsubscribes before Reset, so no message handler runs against state that Reset is
            // clearing. This method is not virtual; subclasses change its behavior through Reset.
            UnregMsg();//取消注册，接收UI命令
            Reset();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected abstract void Reset();

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void CategoriesChanged()
        {
            // Each flag is written back to GuiConfig in turn. For example, Pipe|Conduit stores
            // false for duct, true for pipe, false for cable tray and true for conduit.
            if (MepCategories.HasFlag(MepCategory.Duct))
            {
                Workspace.GuiConfig.MepDuctIsChecked = true;
            }
            else
            {
                Workspace.GuiConfig.MepDuctIsChecked = false;
            }

            if (MepCategories.HasFlag(MepCategory.Pipe))
            {
                Workspace.GuiConfig.MepPipeIsChecked = true;
            }
            else
            {
                Workspace.GuiConfig.MepPipeIsChecked = false;
            }

            if (MepCategories.HasFlag(MepCategory.CableTray))
            {
                Workspace.GuiConfig.MepCableTrayIsChecked = true;
            }
            else
            {
                Workspace.GuiConfig.MepCableTrayIsChecked = false;
            }

            if (MepCategories.HasFlag(MepCategory.Conduit))
            {
                Workspace.GuiConfig.MepConduitIsChecked = true;
            }
            else
            {
                Workspace.GuiConfig.MepConduitIsChecked = false;
            }

            // Called only after all four config flags are updated, so it runs with the new
            // selection already saved.
            PickingTracker.ContinuePicking();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool CanCategoriesChanged()
        {
            return IsLooping && (IsCommiting == false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void RaiseLoop()
        {
            // TryLoop is not called directly here. It is handed to ExternalEventHelper, which
            // supplies the UIApplication argument.
            ExternalEventHelper.Invoke(TryLoop);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool CanRaiseLoop()
        {
            return !IsLooping;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void RaisePickSingle()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool CanPickSingle()
        {
            // Both conditions must hold: this pick is idle, and no transaction is being committed.
            return !IsPickingSingle && (IsCommiting == false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void RaisePickMulti()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool CanPickMulti()
        {
            return !IsPickingMulti && (IsCommiting == false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void RaisePickRefer()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool CanPickRefer()
        {
            return !IsPickingRefer && (IsCommiting == false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void RaisePickMain()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool CanPickMain()
        {
            return !IsPickingMain && (IsCommiting == false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void RaisePickSlave()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool CanPickSlave()
        {
            return !IsPickingSlave && (IsCommiting == false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerStepThrough]
        protected void TryInvoke(UIApplication uiApp, Action<UIApplication> action)
        {
            try
            {
                action(uiApp);
            }
            catch (CannotPickException )
            {
                throw;
            }
            catch (Exception exc)
            {
                // Unsubscribes while the error dialog is shown, so MessageToken and KeyEventArgs
                // messages sent during the dialog do not reach the handlers. It then subscribes
                // again, even if the view model was not subscribed before the error.
                UnregMsg();
                ErrorUtil.ShowExceptionMessage(exc, null);
                RegMsg();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerStepThrough]
        protected void TryLoop(UIApplication uiApp)
        {
            try
            {
                // IsLooping turns true here and back to false in the finally block. This disables
                // RaiseLoopCmd and enables CategoriesChangedCmd only for the duration of the loop.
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
                        // This block sees only exceptions that escape TryInvoke, such as the
                        // rethrown CannotPickException. Ordinary errors were already shown inside
                        // TryInvoke, and the loop continues with LoopNext unchanged.
                        StringBuilder sbr = new StringBuilder();
                        sbr.AppendLine("开启拾取操作错误");

                        MessageBoxResult result = System.Windows.MessageBox.Show(
                            sbr.ToString(),
                            "是否继续", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);

                        // OK keeps looping. Cancel, which is also the dialog's default button,
                        // stops the loop and sends CancelToView to the view through the default
                        // Messenger.
                        if (result == MessageBoxResult.OK)
                        {
                            LoopNext = true;
                        }
                        else
                        {
                            LoopNext = false;
                            Messenger.Default.Send<MessageToken>(CancelToView);
                        }
                    }
                }
                while (LoopNext);
            }
            finally
            {
                // Runs on every exit path, including exceptions not caught above, so the busy
                // state and the Repick flag never stay set after the loop.
                IsLooping = false;
                LoopNext = false;
                Repick = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void SingleLoop(UIApplication uiApp)
        {
        }
        //---------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void TryPickSingle(UIApplication uiApp)
        {
            try
            {
                // The flag is raised before the hook runs and cleared in finally. CanPickSingle is
                // therefore false during the pick and true again afterward, even if
                // CannotPickException propagates.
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
        protected virtual void PickSingle(UIApplication uiApp)
        {
        }
        //---------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void TryPickMulti(UIApplication uiApp)
        {
            try
            {
                // Same pattern as TryPickSingle, applied to IsPickingMulti and PickMulti.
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
        protected virtual void PickMulti(UIApplication uiApp)
        {
        }
        //---------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void TryPickRefer(UIApplication uiApp)
        {
            try
            {
                // Same pattern as TryPickSingle, applied to IsPickingRefer and PickRefer.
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
        protected virtual void PickRefer(UIApplication uiApp)
        {
        }
        //---------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void TryPickMain(UIApplication uiApp)
        {
            try
            {
                // Same pattern as TryPickSingle, applied to IsPickingMain and PickMain.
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
        protected virtual void PickMain(UIApplication uiApp)
        {
        }
        //---------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void TryPickSlave(UIApplication uiApp)
        {
            try
            {
                // Same pattern as TryPickSingle, applied to IsPickingSlave and PickSlave.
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
        protected virtual void PickSlave(UIApplication uiApp)
        {
        }
        //---------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void TryCommit(UIApplication uiApp)
        {
            Document doc = uiApp.ActiveUIDocument.Document;

            // The using block disposes the Revit transaction. Disposing a transaction that is
            // still started rolls it back, for example when Commit throws before the transaction
            // completes.
            using (Transaction transaction = new Transaction(doc))
            {
                try
                {
                    // Set before the checks, so all pick and category commands are disabled for
                    // the whole commit, including the precondition checks.
                    IsCommiting = true;

                    if (uiApp.Application.Documents.IsEmpty)
                    {
                        throw new InvalidOperationException("没有打开任何工程文档");
                    }

                    if (doc.IsReadOnly)
                    {
                        throw new InvalidOperationException("当前文档是只读的");
                    }

                    // IsModifiable is true when a transaction is already open on the document.
                    // Starting a second one here would fail, so this case is reported up front.
                    if (doc.IsModifiable)
                    {
                        throw new InvalidOperationException("当前文档已经在别处开启了一个事务");
                    }

                    try
                    {
                        transaction.Start("提交文档更改");
                        // Commit may itself commit or roll back the transaction it receives. The
                        // HasStarted check below then skips the second commit, which would
                        // otherwise be called on a transaction that has already ended.
                        Commit(uiApp, transaction);

                        if (transaction.HasStarted())
                        {
                            transaction.Commit();
                        }
                    }
                    catch
                    {
                        throw;
                    }
                }
                catch (Exception exc)
                {
                    // Failed preconditions and Commit errors are all reported here, with the
                    // message subscriptions suspended as in TryInvoke. The transaction is rolled
                    // back when the using block disposes it.
                    UnregMsg();
                    ErrorUtil.ShowExceptionMessage(exc, null);
                    RegMsg();
                }
                finally
                {
                    // Cleared on every path, which enables the pick and category commands again.
                    IsCommiting = false;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Commit(UIApplication uiApp, Transaction trans)
        {
        }
        //--------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected abstract void HandleKeyUp(KeyEventArgs e);

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void RegMsg()
        {
            // Removing this recipient's registrations first means repeated RegMsg calls, for
            // example from TryInvoke's error path, leave exactly one handler of each type instead
            // of stacking duplicates.
            Messenger.Default.Unregister<MessageToken>(this);
            Messenger.Default.Unregister<KeyEventArgs>(this);
            Messenger.Default.Unregister(this);

            //消息接受
            Messenger.Default.Register<MessageToken>(this,
                HandleMsg);

            Messenger.Default.Register<KeyEventArgs>(this,
                HandleKeyUp);

            Logger.Debug($"{CLASS_NAME}订阅消息 {nameof(HandleMsg)} {nameof(HandleKeyUp)}");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void UnregMsg()
        {
            // Unregister(this) with no type drops any remaining registrations this recipient
            // holds, beyond the two typed ones above.
            Messenger.Default.Unregister<MessageToken>(this);
            Messenger.Default.Unregister<KeyEventArgs>(this);
            Messenger.Default.Unregister(this);

            Logger.Debug($"{CLASS_NAME}取消订阅消息");
        }

        #endregion

    }
}
