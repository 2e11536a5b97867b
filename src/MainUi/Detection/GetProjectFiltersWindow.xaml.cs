/*
 * Code-behind for the project-filter picker. Once the window has loaded, it attaches the view
 * model's Filter predicate and a three-key sort to the list's default collection view, and it
 * refreshes that view whenever the view model sends RefreshGetProjectFilterView.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GalaSoft.MvvmLight.Messaging;

namespace MainUi.Detection
{
  /// <summary>
  /// GetProjectFiltersWindow.xaml 的交互逻辑
  /// </summary>
  public partial class GetProjectFiltersWindow
  {
    #region Constructors

    /// <summary>
    /// C'tor
    /// </summary>
    public GetProjectFiltersWindow()
    {
      InitializeComponent();
    }

    #endregion

    #region Fields
    #endregion

    #region Properties & Indexers

    private GetProjectFiltersWindowViewModel ViewModel => DataContext as GetProjectFiltersWindowViewModel;

    #endregion

    #region Methods
    #endregion

    #region Override

    private void GetProjectFiltersWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
      var view = GetView();
      if (view == null) return;

      // Because false sorts before true, sorting on Unusable and then Exists puts usable filters
      // that are not yet stored first; Name orders the items within each group.
      view.Filter = ViewModel.Filter;
      view.SortDescriptions.Add(new SortDescription("Unusable", ListSortDirection.Ascending));
      view.SortDescriptions.Add(new SortDescription("Exists", ListSortDirection.Ascending));
      view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
      Messenger.Default.Register<object>(this, "RefreshGetProjectFilterView", RefreshView);

      RefreshView();
    }

    private void RefreshView(object obj = null)
    {
      var view = GetView();
      view?.Refresh();
    }

    private ListCollectionView GetView()
    {
      // Returns null when the list control is missing or its default view is not a
      // ListCollectionView, and RefreshView tolerates that.
      if (lstFilters == null) return null;
      return CollectionViewSource.GetDefaultView(lstFilters.ItemsSource) as ListCollectionView;
    }

    #endregion

  }
}
