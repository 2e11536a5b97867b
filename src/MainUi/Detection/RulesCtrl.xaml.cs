/*
 * Code-behind for the rules list control: it resets its view model on creation, records its owner
 * window on load, marks whether a right-click hit a list item, and unregisters from the messenger
 * on unload.
 */
using GalaSoft.MvvmLight.Messaging;
using MainUi.Detection;
using MainUi.ViewModel;
using RevitCommon;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UiCommon;


namespace MainUi.Detection
{
    /// <summary>
    /// RulesCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class RulesCtrl
    {
        private RulesCtrlViewModel _viewModel;
        private Window _window;

        public RulesCtrl()
        {
            InitializeComponent();
            // The view model comes from the DataContext set in XAML, so it must already exist once
            // InitializeComponent returns.
            _viewModel = DataContext as RulesCtrlViewModel;
            _viewModel.ResetModel();

            this.Unloaded += RulesCtrl_Unloaded;
        }


        private void RulesCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            _window = this.GetOwner();
        }

        private void lstRules_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            var w = e.GetPosition((ListBox)sender);
            var selected = lstRules.GetElementFromPoint(w);
            // True when the right-click lands on an item and false on blank space, so XAML bound
            // to this resource can tell the two apart.
            lstRules.Resources["notLstRulesBlank"] = selected != null;
        }
        
        private void RulesCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister(this);
        }
    }
}
