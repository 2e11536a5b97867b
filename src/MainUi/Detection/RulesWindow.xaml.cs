using System;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using UiCommon;

namespace MainUi.Detection
{
    /// <summary>
    /// RulesWindow.xaml 的交互逻辑：规则管理窗口，内容为 RulesCtrl（视图模型为 ViewModelLocator.Rules）。
    /// 视图模型以 "CloseRuleManagerWindow" 消息请求关闭，消息值即对话框结果。
    /// </summary>
    public partial class RulesWindow : NaiveWindowBase
    {
        public RulesWindow()
        {
            InitializeComponent();
            Messenger.Default.Register<bool>(this, "CloseRuleManagerWindow", OnCloseRequested);
            Loaded += RulesWindow_Loaded;
            Closed += RulesWindow_Closed;
        }

        /// <summary>
        /// The view model loads the rules and selects the default rule when the window opens.
        /// </summary>
        private void RulesWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = xRulesCtrl.DataContext as RulesCtrlViewModel;
            if (vm != null && vm.StartCmd.CanExecute(null))
            {
                vm.StartCmd.Execute(null);
            }
        }

        private bool _closed;

        private void OnCloseRequested(bool dialogResult)
        {
            if (_closed) return;

            // DialogResult can be set only on a window shown with ShowDialog; a modeless one just
            // closes.
            try
            {
                DialogResult = dialogResult;
            }
            catch (InvalidOperationException)
            {
                Close();
            }
        }

        private void RulesWindow_Closed(object sender, EventArgs e)
        {
            _closed = true;
            Messenger.Default.Unregister(this);
        }
    }
}
