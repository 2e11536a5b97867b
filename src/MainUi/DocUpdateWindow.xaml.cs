using System.ComponentModel;
using System.Windows;
using MvvmDialogs;
using UiCommon;

namespace MainUi
{
    /// <summary>
    /// DocUpdateWindow.xaml 的交互逻辑：文档批量升级窗口，视图模型为 DocUpdateWindowViewModel。
    /// </summary>
    public partial class DocUpdateWindow : UniqueWindow
    {
        public DocUpdateWindow()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
            Closed += (sender, e) =>
            {
                if (DataContext is INotifyPropertyChanged vm)
                    vm.PropertyChanged -= OnViewModelPropertyChanged;
            };
        }

        /// <summary>
        /// The window closes with the view model's DialogResult once that is set.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is INotifyPropertyChanged oldVm)
                oldVm.PropertyChanged -= OnViewModelPropertyChanged;
            if (e.NewValue is INotifyPropertyChanged newVm)
                newVm.PropertyChanged += OnViewModelPropertyChanged;
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IModalDialogViewModel.DialogResult)
                && sender is IModalDialogViewModel vm && vm.DialogResult.HasValue)
            {
                DialogResult = vm.DialogResult;
            }
        }
    }
}
