using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GalaSoft.MvvmLight.Messaging;
using UiCommon;

namespace MainUi.Detection
{
    /// <summary>
    /// SelectKindWindow.xaml 的交互逻辑：选择主体或对象的类别，视图模型为 SelectKindWindowViewModel（由对话框服务设置）。
    /// </summary>
    public partial class SelectKindWindow : NaiveWindowBase
    {
        public SelectKindWindow()
        {
            InitializeComponent();
            DataContextChanged += SelectKindWindow_DataContextChanged;
            // The view model asks for the lists to be filtered again after it moves kinds between them.
            Messenger.Default.Register<object>(this, "ResetAllKindsFilter", o => RefreshAllKinds());
            Messenger.Default.Register<object>(this, "ResetCurrentKindsFilter", o => RefreshCurrentKinds());
            Unloaded += (sender, args) => Messenger.Default.Unregister(this);
        }

        private SelectKindWindowViewModel ViewModel => DataContext as SelectKindWindowViewModel;

        /// <summary>
        /// The dialog service sets the view model after construction: both lists are filtered by its
        /// filter strings, and refiltered whenever a string changes.
        /// </summary>
        private void SelectKindWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is SelectKindWindowViewModel oldVm)
                oldVm.PropertyChanged -= ViewModel_PropertyChanged;

            var vm = ViewModel;
            if (vm == null)
                return;

            CollectionViewSource.GetDefaultView(vm.AllKinds).Filter = vm.AllKindsFilter;
            CollectionViewSource.GetDefaultView(vm.CurrentKinds).Filter = vm.CurrentKindsFilter;
            vm.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SelectKindWindowViewModel.AllKindsFilterString))
                RefreshAllKinds();
            else if (e.PropertyName == nameof(SelectKindWindowViewModel.CurrentKindsFilterString))
                RefreshCurrentKinds();
        }

        private void RefreshAllKinds()
        {
            if (ViewModel != null)
                CollectionViewSource.GetDefaultView(ViewModel.AllKinds).Refresh();
        }

        private void RefreshCurrentKinds()
        {
            if (ViewModel != null)
                CollectionViewSource.GetDefaultView(ViewModel.CurrentKinds).Refresh();
        }

        /// <summary>
        /// The view model gets a copy of the selection: it moves the selected kinds out of this list,
        /// which would change the list box's own SelectedItems while it loops over them.
        /// </summary>
        private void LstAllKinds_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ViewModel != null)
                ViewModel.AllKindsSelected = lstAllKinds.SelectedItems.Cast<object>().ToList();
        }

        private void LstCurrentKinds_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ViewModel != null)
                ViewModel.CurrentKindsSelected = lstCurrentKinds.SelectedItems.Cast<object>().ToList();
        }
    }
}
