/*
 * Code-behind for a window that lists filters. On load it attaches the view model's Filter
 * predicate to the default view of the list's items, sorts them, and refreshes. A
 * "RefreshFilterView" message re-applies that filtering and sorting. The list's selection is
 * copied into the view model after every change, and the messenger registration is removed when
 * the window unloads.
 */
using GalaSoft.MvvmLight.Messaging;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MainUi.Detection
{
    public partial class FilterManagerWindow : Window
    {
        public FilterManagerWindow()
        {
            this.InitializeComponent();
            Messenger.Default.Register<object>(this, "RefreshFilterView", this.RefreshFilterView);
            this.Unloaded += this.FamiliesWindow_Unloaded;
        }

        /// <summary>
        /// Null when DataContext is unset or of another type.
        /// </summary>
        private FilterManagerWindowViewModel ViewModel => this.DataContext as FilterManagerWindowViewModel;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var filtersCollectionView = GetListCollectionView();
            if (filtersCollectionView == null)
            {
                return;
            }

            filtersCollectionView.Filter = this.ViewModel.Filter;
            // Orders filters by Unusable first, then by Name within equal Unusable values.
            filtersCollectionView.SortDescriptions.Add(new SortDescription("Unusable", ListSortDirection.Ascending));
            filtersCollectionView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            this.RefreshFilterView(null);
        }

        private void RefreshFilterView(object obj)
        {
            var listCollectionView = this.GetListCollectionView();
            // Refresh re-applies the filter and sort order; when there is no view this does
            // nothing.
            listCollectionView?.Refresh();
        }

        private ListCollectionView GetListCollectionView()
        {
            if (this.lstFilters == null)
            {
                return null;
            }

            // GetDefaultView returns the same view for the same source, so the filter and sorting
            // set at load stay in effect for later refreshes; the cast yields null if the view is
            // not a ListCollectionView.
            return CollectionViewSource.GetDefaultView(this.lstFilters.ItemsSource) as ListCollectionView;
        }

        /// <summary>
        /// A list box's selection cannot be bound. The view model gets a copy of it: it removes the
        /// selected filters from the list, which would change the live SelectedItems while it loops over them.
        /// </summary>
        private void LstFilters_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each change replaces the whole list, so the view model holds the full current
            // selection, not just the items that were added.
            if (this.ViewModel != null)
                this.ViewModel.SelectedItems = this.lstFilters.SelectedItems.Cast<object>().ToList();
        }

        private void FamiliesWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister(this);
        }
    }
}
