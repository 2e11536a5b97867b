/*
 * A confirmation dialog offers two choices: open the rule manager or dismiss. Each choice is
 * recorded in IfShowRuleManager, and the window then closes, so the caller reads that flag
 * afterwards to decide what to do next. DialogResult is set only when the window was shown
 * modally. Keyboard input is routed through the base class's KeyUp hook onto the same two commands
 * that the buttons use.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls;
using UiCommon;

namespace MainUi.Detection
{
    public partial class PortRulesSucceedWindow : NaiveWindowBase
    {
        /// <summary>
        /// Defaults to false, so closing the window by any route other than the two commands
        /// reports that the rule manager was not requested.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IfShowRuleManagerProperty
           = System.Windows.DependencyProperty.Register(nameof(IfShowRuleManager), typeof(bool),
               typeof(PortRulesSucceedWindow), new System.Windows.PropertyMetadata(false));

        public bool IfShowRuleManager
        {
            get { return (bool)GetValue(IfShowRuleManagerProperty); }
            set { SetValue(IfShowRuleManagerProperty, value); }
        }
        public static readonly DependencyProperty MainContextProperty
            = DependencyProperty.Register(nameof(MainContext), typeof(string),
                 typeof(PortRulesSucceedWindow), new PropertyMetadata("导入成功"));

        public string MainContext
        {
            get { return (string)GetValue(MainContextProperty); }
            set { SetValue(MainContextProperty, value); }
        }

        private RelayCommand _ShowRuleManager;
        /// <summary>
        /// Built lazily on first access and then cached, so bindings and the key handler always
        /// execute the same instance.
        /// </summary>
        public RelayCommand ShowRuleManagerCmd => _ShowRuleManager ??
             (_ShowRuleManager = new RelayCommand(ShowRuleManager));

        private RelayCommand _Cancel;
        public RelayCommand CancelCmd => _Cancel ??
            (_Cancel = new RelayCommand(Cancel));

        public PortRulesSucceedWindow()
        {
            this.InitializeComponent();
        }

        void ShowRuleManager()
        {
            this.IfShowRuleManager = true;
            // WPF throws InvalidOperationException when DialogResult is set on a window not opened
            // with ShowDialog, hence the IsModal guard before setting it.
            if (this.IsModal())
                this.DialogResult = true;
            this.Close();
        }

        void Cancel()
        {
            this.IfShowRuleManager = false;
            if (this.IsModal())
                this.DialogResult = false;
            this.Close();
        }

        protected override void ThisHook_KeyUp(KeyEventArgs e)
        {
            // Escape cancels only for a modal window and marks the key handled. Return runs the
            // show command even when the window is not modal.
            if (e.KeyData == Keys.Escape && this.IsModal())
            {
                e.Handled = true;
                this.CancelCmd.Execute(null);
            }
            else if (e.KeyData == Keys.Return)
            {
                this.ShowRuleManagerCmd.Execute(null);
            }
        }
    }
}
