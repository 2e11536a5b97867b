/*
 * Provides a base view model for a modeless WPF window over Revit that runs pick-and-commit loops
 * through Revit external events and tracks where the user stands in the document's undo history.
 * Loaded and Unloaded set up and tear down the shared state: MEP category flags read from
 * GuiConfig, Messenger subscriptions, and a DocumentChanged handler attached inside an external
 * event. RaiseLoop posts TryLoop, which keeps calling the subclass's SingleLoop while LoopNext
 * stays true. The TryPick* and TryCommit wrappers run subclass hooks, raise busy flags that the
 * commands' CanExecute methods read, and send exceptions to diagnostics. The DocumentChanged
 * handler keeps CommittedCount and CurrentCommitIndex current; these gate NaiveUndo and NaiveRedo,
 * and after an undo or redo started by those commands the handler restarts the loop.
 */
using System;
using System.Text;
using System.Windows;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using RevitCommon;
using Common;

namespace UiCommon
{
    /// <summary>
    /// Subclasses implement Init, Reset, HandleMsg and HandleKeyUp and override the empty pick and
    /// commit hooks; the Try* wrappers take the UIApplication that ExternalEventHelper.Invoke
    /// passes, as in RaiseLoop.
    /// </summary>
    public abstract class NaiveModelessVmBase : ViewModelBase
    {
        #region fields

        /// <summary>
        /// Built once from the runtime type, so a subclass named Foo gives "&lt;Foo&gt;"; it is
        /// used as the prefix of every diagnostic message below.
        /// </summary>
        private readonly String _ClassName;

        #endregion

        #region ctor
        protected NaiveModelessVmBase() : base()
        {
            this._ClassName = "<" + GetType().Name + ">";
        }

        #endregion

        #region Propertys

        protected string CLASS_NAME
        {
            get
            {return this._ClassName;}
        }

        /// <summary>
        /// Created lazily on first read of Looper; nothing else in this class touches it.
        /// </summary>
        private ModelessLooper _Looper;
        public ModelessLooper Looper
        {
            get
            {return (this._Looper ?? (this._Looper = new ModelessLooper()));}
        }

        /// <summary>
        /// Set true as the last step of Loaded and false as the last step of Unloaded; TryLoop and
        /// BreakAndReloopAsync check it so no loop starts for a view that has gone.
        /// </summary>
        private bool _IsViewAlive = false;
        [Obsolete]
        public bool IsViewAlive
        {
            get
            {return this._IsViewAlive;}
            protected set
            {this._IsViewAlive = value;}
        }

        private MepCategory _MepCategories = MepCategory.RegularMep;
        public MepCategory MepCategories
        {
            get
            {return this._MepCategories;}
            set
            {
                // Only a real change is stored, so assigning the current value neither raises
                // PropertyChanged nor writes GuiConfig and resumes picking.
                if (this._MepCategories != value)
                {
                    this.Set(() => this.MepCategories, ref this._MepCategories, value);
                    // Runs after Set so CategoriesChanged reads the new flags when it copies them
                    // back to GuiConfig.
                    this.CategoriesChangedCmd.Execute(null);
                }
            }
        }

        /// <summary>
        /// True for the whole run of TryLoop; CanRaiseLoop returns false while it is set, which
        /// blocks a second loop from being posted.
        /// </summary>
        private bool _IsLooping = false;
        [Obsolete]
        protected bool IsLooping
        {
            get
            {return this._IsLooping;}
            set
            {Set(() => this.IsLooping, ref this._IsLooping, value);}
        }

        /// <summary>
        /// The do-while condition in TryLoop; setting it false from SingleLoop or
        /// BreakAndReloopAsync ends the loop after the current pass.
        /// </summary>
        private bool _LoopNext = true;
        [Obsolete]
        protected bool LoopNext
        {
            get
            {return this._LoopNext;}
            set
            {this._LoopNext = value;}
        }

        /// <summary>
        /// Cleared at the start and end of every Try* wrapper and in BreakAndReloopAsync; this
        /// class never sets it true.
        /// </summary>
        private bool _Repick = false;
        [Obsolete]
        protected bool Repick
        {
            get
            {return this._Repick;}
            set
            {this._Repick = value;}
        }
        
        /// <summary>
        /// Raised by TryPickSingle for the length of the pick so CanPickSingle disables the
        /// command; the four picking flags below follow the same pattern with their own Try*
        /// wrapper.
        /// </summary>
        private bool _IsPickingSingle = false;
        [Obsolete]
        public virtual bool IsPickingSingle
        {
            get
            {return this._IsPickingSingle;}
            set
            {Set(() => this.IsPickingSingle, ref this._IsPickingSingle, value);}
        }

        private bool _IsPickingMulti = false;
        [Obsolete]
        public virtual bool IsPickingMulti
        {
            get
            {return this._IsPickingMulti;}
            set
            {Set(() => this.IsPickingMulti, ref this._IsPickingMulti, value);}
        }

        private bool _IsPickingRefer = false;
        [Obsolete]
        public virtual bool IsPickingRefer
        {
            get
            {return this._IsPickingRefer;}
            set
            {Set(() => this.IsPickingRefer, ref this._IsPickingRefer, value);}
        }

        private bool _IsPickingMain = false;
        [Obsolete]
        public virtual bool IsPickingMain
        {
            get
            {return this._IsPickingMain;}
            set
            {Set(() => this.IsPickingMain, ref this._IsPickingMain, value);}
        }

        private bool _IsPickingSlave = false;
        [Obsolete]
        public virtual bool IsPickingSlave
        {
            get
            {return this._IsPickingSlave;}
            set
            {Set(() => this.IsPickingSlave, ref this._IsPickingSlave, value);}
        }

        /// <summary>
        /// True only inside TryCommit; every Can* method for categories, looping and picking
        /// returns false while it is set.
        /// </summary>
        private bool _IsCommitting = false;
        [Obsolete]
        public virtual bool IsCommitting
        {
            get
            {return this._IsCommitting;}
            set
            {Set(() => this.IsCommitting, ref this._IsCommitting, value);}
        }

        /// <summary>
        /// Number of transactions counted by UiApp_DocumentChanged since Loaded, including ones
        /// that were undone and can still be redone.
        /// </summary>
        private int _CommittedCount = 0;
        [Obsolete]
        public int CommittedCount
        {
            get
            {return this._CommittedCount;}
            set
            {Set(() => this.CommittedCount, ref this._CommittedCount, value);}
        }

        /// <summary>
        /// Position inside CommittedCount: 0 means everything counted has been undone, and equal to
        /// CommittedCount means nothing is left to redo.
        /// </summary>
        private int _CurrentCommitIndex = 0;
        [Obsolete]
        public int CurrentCommitIndex
        {
            get
            {return this._CurrentCommitIndex;}
            set
            {
                // Keeps the index within 0..CommittedCount from above; with a count of 3, writing
                // 4 throws. For this reason the handler below raises the count before the index.
                if (value > this.CommittedCount)
                {throw new InvalidOperationException(string.Format("{0} 的写入值大于 {1}", "CurrentCommitIndex", this.CommittedCount));}

                Set(() => this.CurrentCommitIndex, ref this._CurrentCommitIndex, value);
            }
        }


        /// <summary>
        /// Last commit, undo or redo seen by UiApp_DocumentChanged, or null after Loaded or
        /// Unloaded; it tells a new commit whether it came right after an undo or redo.
        /// </summary>
        private Nullable<UndoOperation> _UndoOperation = null;


        /// <summary>
        /// Set by NaiveUndo and NaiveRedo; the next undo or redo event clears it and restarts the
        /// loop.
        /// </summary>
        private bool _IsUndoingOrRedoing = false;
        [Obsolete]
        public bool IsUndoingOrRedoing
        {
            get
            {return this._IsUndoingOrRedoing;}
            set
            {Set(() => this.IsUndoingOrRedoing, ref this._IsUndoingOrRedoing, value);}
        }

        #endregion

        #region Command Propertys

        /// <summary>
        /// The five lifecycle commands are created lazily and named by the N_* constants below;
        /// only Loaded and Unloaded do work in this class.
        /// </summary>
        private RelayCommand _LoadedCmd;
        public RelayCommand LoadedCmd
        {
            get
            {return (this._LoadedCmd ?? (this._LoadedCmd = new RelayCommand(Loaded)));}
        }

        private RelayCommand _ContentRenderedCmd;
        public RelayCommand ContentRenderedCmd
        {
            get
            {return (this._ContentRenderedCmd ?? (this._ContentRenderedCmd = new RelayCommand(ContentRendered)));}
        }

        private RelayCommand _ClosingCmd;
        public RelayCommand ClosingCmd
        {
            get
            {return (this._ClosingCmd ?? (this._ClosingCmd = new RelayCommand(Closing)));}
        }

        private RelayCommand _ClosedCmd;
        public RelayCommand ClosedCmd
        {
            get
            {return (this._ClosedCmd ?? (this._ClosedCmd = new RelayCommand(Closed)));}
        }

        private RelayCommand _UnloadedCmd;
        public RelayCommand UnloadedCmd
        {
            get
            {return (this._UnloadedCmd ?? (this._UnloadedCmd = new RelayCommand(Unloaded)));}
        }

        private RelayCommand _NaiveUndoCmd;
        public RelayCommand NaiveUndoCmd
        {
            // CanNaiveUndo is passed as CanExecute, so the command is enabled only during an
            // active pick with something to undo.
            get
            {return (this._NaiveUndoCmd ?? (this._NaiveUndoCmd = new RelayCommand(NaiveUndo, CanNaiveUndo)));}
        }

        private RelayCommand _NaiveRedoCmd;
        public RelayCommand NaiveRedoCmd
        {
            get
            {return (this._NaiveRedoCmd ?? (this._NaiveRedoCmd = new RelayCommand(NaiveRedo, CanNaiveRedo)));}
        }

        private RelayCommand _CategoriesChangedCmd;
        public RelayCommand CategoriesChangedCmd
        {
            // Executed by the MepCategories setter as well as from the view.
            get
            {return (this._CategoriesChangedCmd ?? (this._CategoriesChangedCmd = new RelayCommand(CategoriesChanged, CanCategoriesChanged)));}
        }

        private RelayCommand _RaiseLoopCmd;
        public RelayCommand RaiseLoopCmd
        {
            // Executed from the view, from UiApp_DocumentChanged after an undo or redo, and from
            // BreakAndReloopAsync.
            get
            {return (this._RaiseLoopCmd ?? (this._RaiseLoopCmd = new RelayCommand(RaiseLoop, CanRaiseLoop)));}
        }

        private RelayCommand _RaisePickSingleCmd;
        public RelayCommand RaisePickSingleCmd
        {
            get
            {return (this._RaisePickSingleCmd ?? (this._RaisePickSingleCmd = new RelayCommand(RaisePickSingle, CanPickSingle)));}
        }

        private RelayCommand _RaisePickMultiCmd;
        public RelayCommand RaisePickMultiCmd
        {
            get
            {return (this._RaisePickMultiCmd ?? (this._RaisePickMultiCmd = new RelayCommand(RaisePickMulti, CanPickMulti)));}
        }

        private RelayCommand _RaisePickReferCmd;
        public RelayCommand RaisePickReferCmd
        {
            get
            {return (this._RaisePickReferCmd ?? (this._RaisePickReferCmd = new RelayCommand(RaisePickRefer, CanPickRefer)));}
        }

        private RelayCommand _RaisePickMainCmd;
        public RelayCommand RaisePickMainCmd
        {
            get
            {return (this._RaisePickMainCmd ?? (this._RaisePickMainCmd = new RelayCommand(RaisePickMain, CanPickMain)));}
        }

        private RelayCommand _RaisePickSlaveCmd;
        public RelayCommand RaisePickSlaveCmd
        {
            get
            {return (this._RaisePickSlaveCmd ?? (this._RaisePickSlaveCmd = new RelayCommand(RaisePickSlave, CanPickSlave)));}
        }

        #endregion

        #region Command Binding Method

        /// <summary>
        /// Order matters: Init runs before RegMsg subscribes HandleMsg, and both run before the
        /// categories, counters and document handler are set.
        /// </summary>
        protected virtual void Loaded()
        {
            this.Init();
            this.RegMsg();
            RevitCommon.MepCategory mepCategories = RevitCommon.MepCategory.None;
            // Builds the flags from the four GuiConfig checkboxes; with only Duct and Pipe checked
            // the result is Duct | Pipe.
            if (RevitCommon.Workspace.GuiConfig.MepDuctIsChecked)
            {mepCategories = mepCategories | RevitCommon.MepCategory.Duct;}
            if (RevitCommon.Workspace.GuiConfig.MepPipeIsChecked)
            {mepCategories = mepCategories | RevitCommon.MepCategory.Pipe;}
            if (RevitCommon.Workspace.GuiConfig.MepCableTrayIsChecked)
            {mepCategories = mepCategories | RevitCommon.MepCategory.CableTray;}
            if (RevitCommon.Workspace.GuiConfig.MepConduitIsChecked)
            {mepCategories = mepCategories | RevitCommon.MepCategory.Conduit;}
            // When this differs from the current value the setter runs CategoriesChanged, which
            // writes the same flags back and calls PickingTracker.ContinuePicking.
            this.MepCategories = mepCategories;
            // Count is reset before the index, so the index guard, which compares against the
            // count, never throws here.
            this.CommittedCount = 0;
            this.CurrentCommitIndex = 0;
            this._UndoOperation = null;
            // The handler is attached inside an external event, where the Revit Application is
            // reached through the context; removing it before adding keeps a single subscription
            // if Loaded runs twice.
            RevitCommon.ExternalEventHelper.Invoke((ctx) =>
            {
                RevitCommon.CmdAid cmdAid = new RevitCommon.CmdAid(ctx);
                cmdAid.App.DocumentChanged -= this.UiApp_DocumentChanged;
                cmdAid.App.DocumentChanged += this.UiApp_DocumentChanged;
            });

            this.IsViewAlive = true;
        }

        protected virtual void ContentRendered()
        {}

        protected virtual void Closing()
        {}

        protected virtual void Closed()
        {}

        /// <summary>
        /// Reverses Loaded: messaging is dropped before Reset, the counters and last operation are
        /// cleared, and the DocumentChanged handler is detached through another external event.
        /// </summary>
        protected void Unloaded()
        {
            this.UnregMsg();
            this.Reset();
            this.CommittedCount = 0;
            this.CurrentCommitIndex = 0;
            this._UndoOperation = null;
            RevitCommon.ExternalEventHelper.Invoke((ctx) =>
            {
                RevitCommon.CmdAid cmdAid = new RevitCommon.CmdAid(ctx);
                cmdAid.App.DocumentChanged -= this.UiApp_DocumentChanged;
            });

            this.IsViewAlive = false;
        }

        /// <summary>
        /// Asks PickingTracker to cancel the pick and undo; the flag makes the resulting
        /// TransactionUndone event restart the loop.
        /// </summary>
        protected void NaiveUndo()
        {
            Common.DiagnosticUtils.Diagnostic(CLASS_NAME + " NaiveUndo 命令开始执行");

            RevitCommon.PickingTracker.CancelPickingAndUndo();
            this.IsUndoingOrRedoing = true;
        }

        /// <summary>
        /// With CommittedCount 3, index 0 gives false (nothing left to undo) and index 2 gives
        /// true; it also needs an active pick.
        /// </summary>
        protected bool CanNaiveUndo()
        {return (RevitCommon.PickingTracker.IsPicking && this.CurrentCommitIndex >= 1 && this.CurrentCommitIndex <= this.CommittedCount);}

        /// <summary>
        /// Same as NaiveUndo, but the TransactionRedone event is the one that restarts the loop.
        /// </summary>
        protected void NaiveRedo()
        {
            Common.DiagnosticUtils.Diagnostic(CLASS_NAME + " NaiveRedo 命令开始执行");

            RevitCommon.PickingTracker.CancelPickingAndRedo();
            this.IsUndoingOrRedoing = true;
        }

        /// <summary>
        /// With CommittedCount 3, index 3 gives false (nothing to redo) and index 1 gives true.
        /// </summary>
        protected bool CanNaiveRedo()
        {return (RevitCommon.PickingTracker.IsPicking && this.CurrentCommitIndex >= 0 && this.CurrentCommitIndex < this.CommittedCount);}

        /// <summary>
        /// Copies each of the four flags into GuiConfig, clearing the ones not set, so the
        /// checkboxes Loaded reads next time match the current choice.
        /// </summary>
        protected virtual void CategoriesChanged()
        {
            if (this.MepCategories.HasFlag(RevitCommon.MepCategory.Duct))
            {RevitCommon.Workspace.GuiConfig.MepDuctIsChecked = true;}
            else
            {RevitCommon.Workspace.GuiConfig.MepDuctIsChecked = false;}

            if (this.MepCategories.HasFlag(RevitCommon.MepCategory.Pipe))
            {RevitCommon.Workspace.GuiConfig.MepPipeIsChecked = true;}
            else
            {RevitCommon.Workspace.GuiConfig.MepPipeIsChecked = false;}

            if (this.MepCategories.HasFlag(RevitCommon.MepCategory.CableTray))
            {RevitCommon.Workspace.GuiConfig.MepCableTrayIsChecked = true;}
            else
            {RevitCommon.Workspace.GuiConfig.MepCableTrayIsChecked = false;}

            if (this.MepCategories.HasFlag(RevitCommon.MepCategory.Conduit))
            {RevitCommon.Workspace.GuiConfig.MepConduitIsChecked = true;}
            else
            {RevitCommon.Workspace.GuiConfig.MepConduitIsChecked = false;}

            // Picking resumes after the settings are stored.
            RevitCommon.PickingTracker.ContinuePicking();
        }

        protected virtual bool CanCategoriesChanged()
        {return !this.IsCommitting;}

        /// <summary>
        /// The loop is posted as an external event so TryLoop runs with a UIApplication.
        /// </summary>
        protected virtual void RaiseLoop()
        {
            Common.DiagnosticUtils.Diagnostic(CLASS_NAME + " 开始引发 TryLoop 外部事件");
            RevitCommon.ExternalEventHelper.Invoke(this.TryLoop);
        }

        protected bool CanRaiseLoop()
        {return (!this.IsLooping && !this.IsCommitting);}

        /// <summary>
        /// Empty; a subclass that supports this pick overrides it, and the four Raise* hooks below
        /// are empty in the same way.
        /// </summary>
        protected virtual void RaisePickSingle()
        {}

        protected virtual bool CanPickSingle()
        {return (!this.IsPickingSingle && !this.IsCommitting);}

        protected virtual void RaisePickMulti()
        {}

        protected virtual bool CanPickMulti()
        {return (!this.IsPickingMulti && !this.IsCommitting);}

        protected virtual void RaisePickRefer()
        {}

        protected virtual bool CanPickRefer()
        {return (!this.IsPickingRefer && !this.IsCommitting);}

        protected virtual void RaisePickMain()
        {}

        protected virtual bool CanPickMain()
        {return (!this.IsPickingMain && !this.IsCommitting);}

        protected virtual void RaisePickSlave()
        {}

        protected virtual bool CanPickSlave()
        {return (!this.IsPickingSlave && !this.IsCommitting);}

        #endregion


        #region Loop And Loop Pick and Commit

        /// <summary>
        /// CannotPickException passes to the caller, where TryLoop turns it into a prompt; any
        /// other exception is logged and swallowed. Messaging is dropped while logging, and RegMsg
        /// runs afterwards, so the instance is subscribed after this even if it was not before.
        /// </summary>
        protected void TryInvoke(UIApplication uiApp, Action<UIApplication> action)
        {
            try
            {action.Invoke(uiApp);}
            catch (CannotPickException)
            {throw;}
            catch (Exception ex)
            {
                this.UnregMsg();
                Common.DiagnosticUtils.Diagnostic(ex);
                this.RegMsg();
            }
        }

        /// <summary>
        /// Returns at once if the view is gone; otherwise each pass runs SingleLoop through
        /// TryInvoke until LoopNext turns false.
        /// </summary>
        protected void TryLoop(UIApplication uiApp)
        {
            try
            {
                if (!this.IsViewAlive)
                {return;}

                this.IsLooping = true;
                this.LoopNext = true;
                this.Repick = false;

                do
                {
                    try
                    {
                        this.TryInvoke(uiApp, this.SingleLoop);
                    }
                    catch
                    {
                        StringBuilder msgList = new StringBuilder();
                        msgList.AppendLine("开启拾取操作错误");
                        // Cancel is the default answer; OK keeps looping and anything else stops
                        // the loop and tells the view to cancel.
                        MessageBoxResult msgResult =
                        MessageBox.Show(messageBoxText: msgList.ToString(), caption: "是否继续", button: MessageBoxButton.OKCancel,
                            icon: MessageBoxImage.Question, defaultResult: MessageBoxResult.Cancel);

                        switch (msgResult)
                        {
                            case MessageBoxResult.OK:
                                this.LoopNext = true;
                                break;
                            default:
                                this.LoopNext = false;
                                Messenger.Default.Send<MessageToken>(MessageToken.CancelToView);
                                break;
                        }
                    }
                } while (this.LoopNext);
            }
            finally
            {
                this.IsLooping = false;
                this.LoopNext = false;
                this.Repick = false;
            }
        }

        /// <summary>
        /// One pass of the loop; set LoopNext false inside it to end the loop after this pass.
        /// </summary>
        protected virtual void SingleLoop(UIApplication uiApp)
        {}

        /// <summary>
        /// The flag is cleared in finally, so it drops even when a CannotPickException passes up
        /// through TryInvoke; TryPickMulti, TryPickRefer, TryPickMain and TryPickSlave below follow
        /// the same pattern.
        /// </summary>
        protected void TryPickSingle(UIApplication uiApp)
        {
            try
            {
                this.IsPickingSingle = true;
                this.Repick = false;
                this.TryInvoke(uiApp, this.PickSingle);
            }
            finally
            {
                this.IsPickingSingle = false;
                this.Repick = false;
            }
        }

        protected virtual void PickSingle(UIApplication uiApp)
        {}

        protected void TryPickMulti(UIApplication uiApp)
        {
            try
            {
                this.IsPickingMulti = true;
                this.Repick = false;
                this.TryInvoke(uiApp, this.PickMulti);
            }
            finally
            {
                this.IsPickingMulti = false;
                this.Repick = false;
            }
        }

        protected virtual void PickMulti(UIApplication uiApp)
        {}

        protected void TryPickRefer(UIApplication uiApp)
        {
            try
            {
                this.IsPickingRefer = true;
                this.Repick = false;
                this.TryInvoke(uiApp, this.PickRefer);
            }
            finally
            {
                this.IsPickingRefer = false;
                this.Repick = false;
            }
        }

        protected virtual void PickRefer(UIApplication uiApp)
        {}

        protected void TryPickMain(UIApplication uiApp)
        {
            try
            {
                this.IsPickingMain = true;
                this.Repick = false;
                this.TryInvoke(uiApp, this.PickMain);
            }
            finally
            {
                this.IsPickingMain = false;
                this.Repick = false;
            }
        }

        protected virtual void PickMain(UIApplication uiApp)
        {}

        protected void TryPickSlave(UIApplication uiApp)
        {
            try
            {
                this.IsPickingSlave = true;
                this.Repick = false;
                this.TryInvoke(uiApp, this.PickSlave);
            }
            finally
            {
                this.IsPickingSlave = false;
                this.Repick = false;
            }
        }

        protected virtual void PickSlave(UIApplication uiApp)
        {}

        /// <summary>
        /// Opens a transaction on the active document, checks that it can be changed, lets Commit
        /// do the work, and commits if the transaction is still open. Exceptions are logged like in
        /// TryInvoke, and IsCommitting is cleared in finally.
        /// </summary>
        protected void TryCommit(UIApplication uiApp)
        {
            Document doc = uiApp.ActiveUIDocument?.Document;
            using (Transaction trans = (doc == null) ? null : new Transaction(doc))
            {
                try
                {
                    this.IsCommitting = true;

                    // Checked first, so no open documents gives a clear error before doc is used.
                    if (uiApp.Application.Documents.IsEmpty)
                    {throw new InvalidOperationException("没有打开任何工程文档。");}

                    if (doc.IsReadOnly)
                    {throw new DocReadOnlyException(doc);}

                    // IsModifiable is true while another transaction is already open on the
                    // document, in which case Start would fail.
                    if (doc.IsModifiable)
                    {throw new DocModifiableException();}

                    try
                    {
                        trans.Start("提交文档更改");
                        this.Commit(uiApp, trans);

                        // HasStarted is false once Commit has committed or rolled back the
                        // transaction itself, which prevents a second Commit call.
                        if (trans.HasStarted())
                        {
                            TransactionStatus ts = trans.Commit();
                        }
                    }
                    catch
                    {throw;}
                }
                catch (Exception ex)
                {
                    this.UnregMsg();
                    Common.DiagnosticUtils.Diagnostic(ex);
                    this.RegMsg();
                }
                finally
                {
                    this.IsCommitting = false;
                }
            }
        }

        /// <summary>
        /// Runs inside the started transaction; it may commit or roll back itself.
        /// </summary>
        protected virtual void Commit(UIApplication uiApp, Transaction trans)
        {}

        /// <summary>
        /// Ends the current loop by clearing LoopNext, waits MAX_REDO_UNDO_WAIT milliseconds, then
        /// posts a new loop if the view still exists.
        /// </summary>
        protected virtual async Task BreakAndReloopAsync()
        {
            this.Repick = false;
            this.LoopNext = false;
            Common.DiagnosticUtils.Diagnostic(this.CLASS_NAME + " Repick 复位, LoopNext 复位, " + string.Format("开始异步等待{0}毫秒", RevitCommon.RevitNativeWindow.MAX_REDO_UNDO_WAIT));
            
            await Task.Delay((int)RevitNativeWindow.MAX_REDO_UNDO_WAIT);
            Common.DiagnosticUtils.Diagnostic(this.CLASS_NAME + " 异步等待结束");

            if (this.IsViewAlive)
            {this.RaiseLoopCmd.Execute(null);}
        }

        #endregion

        #region Document And UI Event

        /// <summary>
        /// Updates the two counters. A commit adds one to both: 0/0 becomes 1/1. An undo lowers the
        /// index and a redo raises it. A commit right after an undo or redo drops the redo branch:
        /// count 3 and index 1 become count 2 and index 2.
        /// </summary>
        private void UiApp_DocumentChanged(Object sender, DocumentChangedEventArgs e)
        {
            UndoOperation undo = e.Operation;
            switch (undo)
            {
                case UndoOperation.TransactionCommitted:
                    {
                        Nullable<UndoOperation> op = this._UndoOperation;
                        if (op.HasValue)
                        {
                            UndoOperation localOp = op.GetValueOrDefault();
                            switch (localOp)
                            {
                                case UndoOperation.TransactionCommitted:
                                    this.CommittedCount++;
                                    this.CurrentCommitIndex++;
                                    break;
                                case UndoOperation.TransactionUndone:
                                case UndoOperation.TransactionRedone:
                                    // The count is set to index + 1 before the index goes up, so
                                    // the guard in the index setter holds at each step.
                                    this.CommittedCount = this.CurrentCommitIndex + 1;
                                    this.CurrentCommitIndex++;
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            this.CommittedCount++;
                            this.CurrentCommitIndex++;
                        }
                    }
                    break;
                case UndoOperation.TransactionRedone:
                    {
                        this.CurrentCommitIndex++;
                        // Only an undo or redo started by NaiveUndo or NaiveRedo clears the flag
                        // and restarts the loop; one done from Revit's own controls only moves the
                        // index.
                        if (this.IsUndoingOrRedoing)
                        {
                            this.IsUndoingOrRedoing = !this.IsUndoingOrRedoing;
                            this.RaiseLoopCmd.Execute(null);
                        }
                    }
                    break;
                case UndoOperation.TransactionUndone:
                    {
                        this.CurrentCommitIndex--;
                        if (this.IsUndoingOrRedoing)
                        {
                            this.IsUndoingOrRedoing = !this.IsUndoingOrRedoing;
                            this.RaiseLoopCmd.Execute(null);
                        }
                    }
                    break;
            }

            // Stores the operation for the next commit to read; any other operation leaves the
            // last value in place.
            switch (undo)
            {
                case UndoOperation.TransactionCommitted:
                case UndoOperation.TransactionUndone:
                case UndoOperation.TransactionRedone:
                    {this._UndoOperation = e.Operation;}
                    break;
            }
        }
        #endregion
        #region Messenger Method
        /// <summary>
        /// Names of the lifecycle events and their commands; nothing in this class reads them.
        /// </summary>
        public static String N_LOADED { get; } = "Loaded";
        public static String N_LOADED_CMD { get; } = "LoadedCmd";

        public static String N_CONTENT_RENDERED { get; } = "ContentRendered";
        public static String N_CONTENT_RENDERED_CMD { get; } = "ContentRenderedCmd";

        public static String N_CLOSING { get; } = "Closing";
        public static String N_CLOSING_CMD { get; } = "ClosingCmd";

        public static String N_CLOSED { get; } = "Closed";
        public static String N_CLOSED_CMD { get; } = "ClosedCmd";

        public static String N_UNLOADED { get; } = "Unloaded";
        public static String N_UNLOADED_CMD { get; } = "UnloadedCmd";

        /// <summary>
        /// Called first in Loaded, before messaging is subscribed.
        /// </summary>
        protected abstract void Init();

        /// <summary>
        /// Called in Unloaded after messaging is dropped.
        /// </summary>
        protected abstract void Reset();

        /// <summary>
        /// Receives every MessageToken sent through Messenger.Default while subscribed.
        /// </summary>
        protected abstract void HandleMsg(MessageToken mt);

        /// <summary>
        /// Receives System.Windows.Forms key events sent through Messenger.Default while
        /// subscribed.
        /// </summary>
        protected abstract void HandleKeyUp(System.Windows.Forms.KeyEventArgs e);

        /// <summary>
        /// Unregisters first, so the repeated calls from Loaded, TryInvoke and TryCommit never
        /// stack duplicate handlers.
        /// </summary>
        protected virtual void RegMsg()
        {
            Messenger.Default.Unregister<MessageToken>(this);
            Messenger.Default.Unregister<System.Windows.Forms.KeyEventArgs>(this);
            Messenger.Default.Unregister(this);
            Messenger.Default.Register<MessageToken>(this, this.HandleMsg);
            Messenger.Default.Register<System.Windows.Forms.KeyEventArgs>(this, this.HandleKeyUp);
            Common.DiagnosticUtils.Diagnostic(this.CLASS_NAME + "订阅消息 HandleMsg HandleKeyUp");
        }

        protected virtual void UnregMsg()
        {
            Messenger.Default.Unregister<MessageToken>(this);
            Messenger.Default.Unregister<System.Windows.Forms.KeyEventArgs>(this);
            // The untyped call removes this instance's registrations of any other message type as
            // well.
            Messenger.Default.Unregister(this);
            Common.DiagnosticUtils.Diagnostic(this.CLASS_NAME + "取消订阅消息");
        }

        #endregion
    }
}
