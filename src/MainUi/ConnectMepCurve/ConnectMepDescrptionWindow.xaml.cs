/*
 * Code-behind of a detail dialog that binds to itself and closes either through CloseCommand or
 * the Escape key. While the dialog is loaded, a MouseKeyHook hook listens to the application's key
 * events. Key-down records the last key, and key-up acts only when it releases that same key.
 * Closing the dialog removes the hook and brings the Revit window back to the foreground.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using Gma.System.MouseKeyHook;
using static RevitCommon.Workspace;
using Forms = System.Windows.Forms;

namespace MainUi.ConnectMepCurve
{
    /// <summary>
    /// 连接设备的详细配置对话框
    /// </summary>
    public partial class ConnectMepDescrptionWindow
    {
        #region Constructors

        public ConnectMepDescrptionWindow()
        {
            InitializeComponent();
            // The window is its own binding source, so XAML bindings such as CloseCommand resolve
            // against the properties declared here.
            DataContext = this;
        }

        #endregion
        #region Properties
        private RelayCommand _closeCommand;

        /// <summary>
        /// CloseCommand
        /// </summary>
        public RelayCommand CloseCommand =>
            _closeCommand ?? ( _closeCommand = new RelayCommand( Close, false ) );

        #endregion

        #region Keyboard Actions

        private void Window_MouseEnter( object sender, System.Windows.Input.MouseEventArgs e )
        {
            Focus();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            RegisterActions();
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            UnRegisterActions();
            RevitWindow.SetForeground();
        }

        /// <summary>
        ///     传递当前按下的按键，
        ///     按下Keydown然后按下Keyup触发各种动作
        /// </summary>
        /// <summary>
        ///     Gets the last key down.
        /// </summary>
        public Forms.Keys LastKeyDown { get; private set; }

        private Gma.System.MouseKeyHook.IKeyboardMouseEvents _hook;

        private void RegisterActions()
        {
            // Removing each handler before adding it keeps the same handler from being attached to
            // the hook twice.
            _hook = Hook.AppEvents();
            _hook.KeyDown -= OnHookOnKeyDown;
            _hook.KeyDown += OnHookOnKeyDown;
            _hook.KeyUp -= OnHookOnKeyUp;
            _hook.KeyUp += OnHookOnKeyUp;
        }

        private void OnHookOnKeyDown( object sender, Forms.KeyEventArgs e )
        {
            LastKeyDown = e.KeyData;
        }

        private void UnRegisterActions()
        {
            _hook.KeyUp -= OnHookOnKeyUp;
            _hook.Dispose();
            _hook = null;
        }

        private void OnHookOnKeyUp( object sender, Forms.KeyEventArgs e )
        {
            // Every key release is marked as handled, not just Escape.
            e.Handled = true;

            // If A is pressed, then B, and A is released, LastKeyDown is still B, so the release
            // of A is ignored.
            if( e.KeyData != LastKeyDown ) return;

            switch( e.KeyData )
            {
                case Forms.Keys.Escape:
                    // In WPF, DialogResult can only be assigned on a window opened with
                    // ShowDialog.
                    DialogResult = false;
                    Close();
                    break;
            }
        }

        #endregion
    }
}
