/*
 * Code-behind for the project filter dialog. When the window loads, it attaches the view model's
 * Filter predicate to the list's default collection view and sorts that view. It also subscribes
 * to a messenger token, so the view model can make the view re-run the predicate after its filter
 * condition changes.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace MainUi.Detection
{
    /// <summary>
    ///     ApplyProjectFiltersWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ApplyProjectFiltersWindow : Window
    {
        public ApplyProjectFiltersWindow()
        {
            InitializeComponent();
        }

        private ApplyProjectFiltersWindowViewModel ViewModel => DataContext as ApplyProjectFiltersWindowViewModel;

        #region Methods

        private void ApplyProjectFiltersWindowLoaded(object sender, RoutedEventArgs e)
        {
            var view = GetView();
            if (view == null) return;

            view.Filter = ViewModel.Filter;
            // Sort keys are applied in the order added: by Unusable first, then Exists, then Name,
            // all ascending.
            view.SortDescriptions.Add(new SortDescription("Unusable", ListSortDirection.Ascending));
            view.SortDescriptions.Add(new SortDescription("Exists", ListSortDirection.Ascending));
            view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            // The token string must match the one sent by the view model's HideUnchecked setter,
            // or toggling it will not update the list.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "RefreshApplyProjectFilterView",
                RefreshView);

            // Runs the filter and sort once right away, so the list is correct on first display.
            RefreshView();
        }

        private void RefreshView(object obj = null)
        {
            var view = GetView();
            view?.Refresh();
        }

        private ListCollectionView GetView()
        {
            if (lstFilters == null) return null;
            // Gives null when the items source's default view is not a ListCollectionView. Callers
            // then skip the setup or the refresh.
            return CollectionViewSource.GetDefaultView(lstFilters.ItemsSource) as ListCollectionView;
        }

        #endregion
    }
}
