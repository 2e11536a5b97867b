/*
 * A Revit-owned WPF window base class that wires its own lifecycle events to same-named commands
 * on the data context and relays OK and Cancel tokens between itself and its view model through
 * the MvvmLight Messenger. It also listens to keyboard and mouse input through an
 * application-level hook. The constructor attaches the handlers, Initialized adds the command
 * triggers and sets the owner, and Loaded registers for messages, installs the hook and works out
 * IsModal. Closed undoes the Loaded work, and Unloaded detaches the handlers. Key presses are
 * recorded in LastKeyDown, and a key release is passed on only when it matches that recorded
 * press.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interactivity;
using Common;
using RevitCommon;
using Gma.System.MouseKeyHook;
using System.Windows.Forms;
using Binding = System.Windows.Data.Binding;
using KeyEventArgs = System.Windows.Forms.KeyEventArgs;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using TextBox = System.Windows.Controls.TextBox;
using TriggerCollection = System.Windows.Interactivity.TriggerCollection;

// ReSharper disable once CheckNamespace
namespace UiCommon
{
    /// <summary>
    /// 本窗体用的视图模型，必须以ViewModelBase为基类；
    /// 本窗体加载及关闭时，也会加载及关闭相应的视图模型
    /// </summary>
    public abstract partial class NaiveWindowBase : Window
    {
        public static readonly RoutedEvent ModelOutsideClickedEvent;


        protected string CLASS_NAME { get; private set; }

        protected NaiveWindowBase()
        {
            // Log prefix built from the runtime type, so for a subclass named FooWindow it becomes
            // "<FooWindow>: ".
            CLASS_NAME = "<" + GetType().Name + ">: ";
            // These nine handlers are attached here, before Initialized can fire, and
            // This_Unloaded removes the same nine.
            Initialized += This_Initiated;
            Loaded += This_Loaded;
            Activated += This_Activated;
            ContentRendered += This_ContentRendered;
            MouseLeave += This_MouseLeave;
            Closing += This_Closing;
            Deactivated += This_Deactivated;
            Closed += This_Closed;
            Unloaded += This_Unloaded;
            Logger.Debug(CLASS_NAME + "窗体已经实例化");
            // IsExpanded defaults to Visible, so with a stored value of not collapsed nothing
            // changes and IsExpandedChanged does not run. With a stored value of collapsed, the
            // callback runs and writes the same value back before saving.
            IsExpanded = Workspace.GuiConfig.WindowCollapsed ? Visibility.Collapsed : Visibility.Visible;
        }

        #region
        public static readonly DependencyProperty
            HasCloseButtonProperty = DependencyProperty.Register("HasCloseButton",
                typeof(bool), typeof(NaiveWindowBase), new FrameworkPropertyMetadata(true));

        public bool HasCloseButton
        {
            get => (bool)GetValue(HasCloseButtonProperty);
            set => SetValue(HasCloseButtonProperty, value);
        }
        #endregion

        #region
        public static readonly DependencyProperty
            ExpandableProperty = DependencyProperty.Register("Expandable",
                typeof(bool), typeof(NaiveWindowBase), new FrameworkPropertyMetadata(false));

        public bool Expandable
        {
            get => (bool)GetValue(ExpandableProperty);
            set => SetValue(ExpandableProperty, value);
        }
        #endregion

        #region
        /// <summary>
        /// Visibility rather than bool, so it can bind straight to an element's Visibility, and its
        /// change callback persists the choice.
        /// </summary>
        public static readonly DependencyProperty
            IsExpandedProperty = DependencyProperty.Register("IsExpanded", 
                typeof(Visibility), typeof(NaiveWindowBase), new FrameworkPropertyMetadata(Visibility.Visible, IsExpandedChanged));

        public Visibility IsExpanded
        {
            get => (Visibility)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        /// <summary>
        /// Any value other than Visible, Hidden as well as Collapsed, is stored as collapsed, and
        /// the config is saved on every change.
        /// </summary>
        private static void IsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((Visibility)e.NewValue == Visibility.Visible)
                Workspace.GuiConfig.WindowCollapsed = false;
            else
                Workspace.GuiConfig.WindowCollapsed = true;

            Workspace.GuiConfig.Save();
        }
        #endregion

        #region
        public static readonly DependencyProperty
            IsRedoableProperty = DependencyProperty.Register("IsRedoable", typeof (bool), typeof (NaiveWindowBase),
                new PropertyMetadata(false));

        public bool IsRedoable
        {
            get => (bool)GetValue(IsRedoableProperty);
            set => SetValue(IsRedoableProperty, value);
        }
        #endregion

        /// <summary>
        /// 本视图加载之后，本窗体是不是模式窗体
        /// </summary>
        protected bool IsModal { get; private set; }

        #region 绑定视图模型的相关事件
        /// <summary>
        /// Builds in code the same thing as an Interaction.Triggers EventTrigger holding an
        /// EventToCommand in XAML. The command binding has no source, so it resolves the path
        /// against the DataContext, and the view model must expose a command property with that
        /// name. Each call adds one more trigger, so calling it twice for the same event would run
        /// the command twice.
        /// </summary>
        private void MyBind(string eventName, string commandName)
        {
            TriggerCollection _tc = Interaction.GetTriggers(this);
            Binding _bd = new Binding(commandName);
            EventToCommand _etc = new EventToCommand();
            BindingOperations.SetBinding(_etc, EventToCommand.CommandProperty, _bd);
            System.Windows.Interactivity.EventTrigger _et = new System.Windows.Interactivity.EventTrigger(eventName);
            _et.Actions.Add(_etc);
            _tc.Add(_et); 
        }

        /// <summary>
        /// 窗体相关事件到视图模型的绑定
        /// </summary>
        protected virtual void This_Initiated(object sender, EventArgs e)
        {
            // Initialized fires before Loaded, so the Loaded trigger is already in place when the
            // Loaded event is raised.
            MyBind(NaiveVmBase.N_LOADED, NaiveVmBase.N_LOADED_CMD);
            MyBind(NaiveVmBase.N_CONTENT_RENDERED, NaiveVmBase.N_CONTENT_RENDERED_CMD);
            MyBind(NaiveVmBase.N_CLOSING, NaiveVmBase.N_CLOSING_CMD);
            MyBind(NaiveVmBase.N_CLOSED, NaiveVmBase.N_CLOSED_CMD);
            MyBind(NaiveVmBase.N_UNLOADED, NaiveVmBase.N_UNLOADED_CMD);

            // An owner set by the caller is kept, and the Revit main window becomes the owner only
            // when none was given.
            if (Owner == null)
                Workspace.RevitWindow.SetWpfOwner(this);

            Logger.Debug(CLASS_NAME + "窗体初始化完成，设置Owner为Revit主窗体");
        }

        protected virtual void This_Loaded(object sender, RoutedEventArgs e)
        {
            // IsModal is only worked out here, so before Loaded it reads false. The message
            // registration and the hook installed here are both undone in This_Closed.
            RegisterMsg();
            SubscribeHook();
            IsModal = WpfWindowExtensions.IsModal(this);
            Logger.Debug(CLASS_NAME + "窗体加载完成");
        }

        protected virtual void This_Activated(object sender, EventArgs e)
        {
            Logger.Debug(CLASS_NAME + "成为前台窗体");
        }

        protected virtual void This_ContentRendered(object sender, EventArgs e)
        {
        }

        protected virtual void This_MouseLeave(object sender, MouseEventArgs e)
        {
            // For a modeless window during a pick, leaving the window with the mouse forces the
            // focused TextBox to push its text to the bound source. UpdateSource pushes whatever
            // the binding's UpdateSourceTrigger is, so typed text reaches the view model before
            // Revit is brought to the foreground.
            if (PickingTracker.IsPicking && !IsModal)
            {
                if (Keyboard.FocusedElement is TextBox _tb)
                {
                    var _binding = BindingOperations.GetBindingExpression(_tb, TextBox.TextProperty);
                    _binding?.UpdateSource();
                }
                Workspace.RevitWindow.SetForeground();
            }
        }

        protected virtual void This_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Logger.Debug(CLASS_NAME + "窗体即将关闭");
        }

        protected virtual void This_Deactivated(object sender, EventArgs e)
        {
            Logger.Debug(CLASS_NAME + "成为后台窗体");
        }

        /// <summary>
        /// Messages and hooks are released before the await, so nothing reaches this window during
        /// the 500 ms wait. For a modeless window, SimpleEsc is called once right away and once
        /// more after the delay, and a modal window skips both calls.
        /// </summary>
        protected virtual async void This_Closed(object sender, EventArgs e)
        {
            UnregisterMsg();
            UnsubscribeHook();

            if (!IsModal)
                PickingTracker.SimpleEsc();
            await Task.Delay(500);
            if (!IsModal)
                PickingTracker.SimpleEsc();

            Logger.Debug(CLASS_NAME + "窗体已关闭");
        }

        protected virtual void This_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaches every lifecycle handler the constructor attached, including Closed.
            Initialized -= This_Initiated;
            Activated -= This_Activated;
            Loaded -= This_Loaded;
            ContentRendered -= This_ContentRendered;
            MouseLeave -= This_MouseLeave;
            Deactivated -= This_Deactivated;
            Closing -= This_Closing;
            Unloaded -= This_Unloaded;
            Closed -= This_Closed;
            Logger.Debug(CLASS_NAME + "窗体已卸载，取消订阅自身基础服务事件");
        }
        #endregion

        #region 与视图模型交互
        protected void RegisterMsg()
        {
            // The recipient is this window, and UnregisterMsg must pass the same recipient and
            // handler to undo it.
            Messenger.Default.Register<MessageToken>(this, HandleMsg);
            Logger.Debug(CLASS_NAME + "订阅消息: HandleMsg");
        }

        protected void UnregisterMsg()
        {
            Messenger.Default.Unregister<MessageToken>(this, HandleMsg);
            Logger.Debug(CLASS_NAME + "取消订阅消息: HandleMsg");
        }

        /// <summary>
        /// 虚方法
        /// </summary>
        /// <param name="mt"></param>
        protected virtual void HandleMsg(MessageToken mt)
        {
            // OkToView is relayed to the view model as OkToViewModel. CancelToView closes the
            // window, and the finally block sends CancelToViewModel even when Close throws. Any
            // other token is ignored here.
            switch (mt)
            {
                case MessageToken.OkToView:
                    Messenger.Default.Send(MessageToken.OkToViewModel);
                    break;
                case MessageToken.CancelToView:
                    try
                    {
                        Close();
                    }
                    finally
                    {
                        Messenger.Default.Send(MessageToken.CancelToViewModel);
                    }
                    break;
            }
        }
        #endregion

        #region 新键鼠钩子
        protected void SubscribeThisHook()
        {
            // Removing before adding keeps one subscription when this method runs more than once.
            ThisHookKeyUp -= ThisHook_KeyUp;
            ThisHookKeyUp += ThisHook_KeyUp;
        }

        protected void UnsubscribeThisHook()
        {
            ThisHookKeyUp -= ThisHook_KeyUp;
        }

        /// <summary>
        /// Set by Hook_KeyDown. Hook_KeyUp compares against it, so a release is passed on only if
        /// its press was recorded here. It is not reset on release.
        /// </summary>
        protected Keys LastKeyDown { get; private set; }

        protected MouseButtons LastButtonDown { get; private set; }

        /// <summary>
        /// Comes from Hook.AppEvents in Gma.System.MouseKeyHook, so only input for this application
        /// is reported.
        /// </summary>
        private IKeyboardMouseEvents _gHook;

        /// <summary>
        /// These custom accessors ignore a null handler and forward to the private _thisHookKeyUp
        /// event.
        /// </summary>
        protected event HookKeyUpHandler ThisHookKeyUp
        {
            add
            {
                if (value == null) return;
                _thisHookKeyUp += value;
            }
            remove
            {
                if (value == null) return;
                _thisHookKeyUp -= value;
            }
        }

        private void OnThisHookKeyUp(KeyEventArgs e)
        {
            _thisHookKeyUp?.Invoke(e);
        }

        [CLSCompliant(false)]
        protected event HookMouseUpHandler ThisHookMouseUp
        {
            add
            {
                if (value == null) return;
                _thisHookMouseUp += value;
            }
            remove
            {
                if (value == null) return;
                _thisHookMouseUp -= value;
            }
        }

        private void OnThisHookMouseUp(MouseEventExtArgs e)
        {
            _thisHookMouseUp?.Invoke(e);
        }

        protected void SubscribeHook()
        {
            // A new hook object is created on every call, so the remove-then-add pairs only guard
            // against double subscription on this object.
            _gHook = Hook.AppEvents();
            _gHook.KeyDown -= Hook_KeyDown;
            _gHook.KeyDown += Hook_KeyDown;
            _gHook.KeyUp -= Hook_KeyUp;
            _gHook.KeyUp += Hook_KeyUp;
            _gHook.MouseDownExt -= Hook_MouseDownExt;
            _gHook.MouseDownExt += Hook_MouseDownExt;
            _gHook.MouseUpExt -= Hook_MouseUpExt;
            _gHook.MouseUpExt += Hook_MouseUpExt;
            // Only ThisHook_KeyUp is attached again here, so handlers that subclasses added to
            // ThisHookKeyUp or ThisHookMouseUp must subscribe again after each SubscribeHook.
            SubscribeThisHook();
            Logger.Debug(CLASS_NAME + "键鼠钩子已装载");
        }

        protected void UnsubscribeHook()
        {
            if (_gHook != null)
            {
                _gHook.KeyUp -= Hook_KeyUp;
                _gHook.KeyDown -= Hook_KeyDown;
                _gHook.MouseUpExt -= Hook_MouseUpExt;
                _gHook.MouseDownExt -= Hook_MouseDownExt;
                _gHook.Dispose();
            }

            _gHook = null;
            // Clearing the backing events drops every subscriber, not only ThisHook_KeyUp.
            _thisHookKeyUp = null;
            _thisHookMouseUp = null;
            Logger.Debug(CLASS_NAME + "键鼠钩子已卸载");
        }

        protected virtual void Hook_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyData includes the modifier flags, so Ctrl+Z arrives as Keys.Z | Keys.Control and
            // not as Keys.Z.
            var _curKeyDown = e.KeyData;

            var _curFocusedEle = Keyboard.FocusedElement;

            //处理一些win键和组合键的问题
            if (_curKeyDown == (Keys.F4 | Keys.Alt)) //目前处理alt+F4
            {
                // Alt+F4 is swallowed, and clearing LastKeyDown keeps its release from being
                // passed on.
                LastKeyDown = Keys.None;
                e.Handled = true;
                return;
            }

            switch (_curKeyDown)
            {
                case Keys.Return:
                case Keys.Escape:
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                    // A navigation or Enter/Esc key pressed while an enabled TextBox has focus is
                    // left to the text box. For example, Enter in a focused TextBox sets
                    // LastKeyDown to None, so Hook_KeyUp ignores the Enter release. With a button
                    // focused instead, LastKeyDown becomes Return.
                    if (_curFocusedEle != null)
                    {
                        if (_curFocusedEle.IsEnabled)
                        {
                            if (_curFocusedEle is TextBox)
                            {
                                LastKeyDown = Keys.None;
                                return;
                            }
                        }
                    }

                    LastKeyDown = _curKeyDown;
                    break;
                case Keys.Z|Keys.Control:
                case Keys.Y|Keys.Control:
                    // The key press is consumed and key-up events are synthesized for Ctrl and the
                    // letter, so Revit does not see a held Ctrl afterwards. When the DataContext
                    // is not a NaiveVmBase, the press is still consumed but no command runs.
                    e.Handled = true;
                    PInvoke.keybd_event(17, 0, 0x02, IntPtr.Zero);  //ctrl键(17)抬起
                    // Undo and redo go through the view model's NaiveUndoCmd and NaiveRedoCmd, and
                    // LastKeyDown is left as it was.
                    var _vmb = DataContext as NaiveVmBase;
                    if (_vmb != null)
                    {
                        if (_curKeyDown == (Keys.Z | Keys.Control))
                        {
                            PInvoke.keybd_event(90, 0, 0x02, IntPtr.Zero);  //Z键(90)抬起
                            _vmb.NaiveUndoCmd.Execute(null);
                        } 
                        else if (_curKeyDown == (Keys.Y | Keys.Control))
                        {
                            PInvoke.keybd_event(89, 0, 0x02, IntPtr.Zero);  //Y键(89)抬起
                            _vmb.NaiveRedoCmd.Execute(null);
                        }
                    }
                    break;
                default:
                    LastKeyDown = _curKeyDown;
                    break;
            }
        }

     protected virtual void Hook_KeyUp(object sender, KeyEventArgs e)
        {
            // For example, pressing and releasing Escape while a button has focus matches
            // LastKeyDown. ThisHookKeyUp subscribers run first, and if one of them sets Handled,
            // as ThisHook_KeyUp does for a modal window, the Messenger broadcast is skipped.
            if (e.KeyData == LastKeyDown)
            {
                OnThisHookKeyUp(e);
                if (!e.Handled)
                {
                    // A release whose KeyData is exactly Keys.Alt is marked handled but is still
                    // broadcast.
                    if (e.KeyData == Keys.Alt)
                    {
                        e.Handled = true;
                    }

                    Logger.Debug(CLASS_NAME + "开始发送键盘消息：" + e.KeyData);
                    // The KeyEventArgs itself is sent, so any recipient registered for
                    // KeyEventArgs gets every release that passed the checks above.
                    Messenger.Default.Send(e);
                }
            }
        }

        /// <summary>
        /// 虚方法
        /// </summary>
        /// <param name="e"></param>
        protected virtual void ThisHook_KeyUp(KeyEventArgs e)
        {
            // On a modal window Esc closes it, and marking it handled stops Hook_KeyUp from
            // broadcasting it.
            if (e.KeyData == Keys.Escape && IsModal)
            {
                e.Handled = true;
                Close();
            }
        }

        [CLSCompliant(false)]
        protected virtual void Hook_MouseDownExt(object sender, MouseEventExtArgs e)
        {
            if (IsModal && WindowUtils.IsInsideWindow(Workspace.RevitWindow.Handle, e.X, e.Y))
            {
                _ = WindowUtils.IsInsideWindow(this.ToNativeWindow().Handle, e.X, e.Y);
            }
        }

        /// <summary>
        /// Private backing events for ThisHookKeyUp and ThisHookMouseUp. UnsubscribeHook sets both
        /// to null.
        /// </summary>
        private event HookKeyUpHandler _thisHookKeyUp;
        private event HookMouseUpHandler _thisHookMouseUp;

        /// <summary>
        /// Does nothing in this class, and subclasses override it to react to mouse releases
        /// reported by the hook.
        /// </summary>
        [CLSCompliant(false)]
        protected virtual void Hook_MouseUpExt(object sender, MouseEventExtArgs e)
        {
        }
        #endregion
    }
}
