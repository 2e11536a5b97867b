/*
 * Backs the dialog for choosing which Revit project filters to import. StartCmd reads the filters
 * from the active document and flags each one: Unusable when RuleFilterManager.IsFilterMatch
 * rejects it, Exists when a stored filter has the same name. It then fills AllFilters. The user
 * ticks filters through IsSelected, HideUnchecked narrows the list through Filter, and OkCommand
 * ends the dialog with true so the caller can read the ticked entries.
 */
using Common;
using Detection;
using RevitCommon;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;
using MvvmDialogs;

namespace MainUi.Detection
{
  /// <summary>
  /// 从项目获取过滤器窗口ViewModel
  /// </summary>
  public class GetProjectFiltersWindowViewModel : ViewModelBase, IModalDialogViewModel
  {
    #region Constructors

    /// <summary>
    /// C'tor
    /// </summary>
    public GetProjectFiltersWindowViewModel()
    {
      AllFilters = new ObservableCollection<RuleFilter>();
      StartCmd = new RelayCommand(Start);
      OkCommand = new RelayCommand(OnOk);
    }

    #endregion

    #region Fields

    private bool _hideUnchecked;
    private IList _selectedItems;
    private bool? _dialogResult;

    #endregion

    #region Properties & Indexers

    /// <summary>
    /// 是否隐藏未选中
    /// </summary>
    public bool HideUnchecked
    {
      get => _hideUnchecked;
      set
      {
        if (!Set(ref _hideUnchecked, value)) return;
        // Sends the token that GetProjectFiltersWindow listens for, so the list re-applies Filter;
        // an unchanged value sends nothing.
        Messenger.Default.Send<object>(null, "RefreshGetProjectFilterView");
      }
    }

    /// <summary>
    /// 过滤器集合
    /// </summary>
    public ObservableCollection<RuleFilter> AllFilters { get; }

    public IList SelectedItems
    {
      get { return _selectedItems; }
      set { Set(ref _selectedItems, value); }
    }

    #endregion

    #region Methods

    /// <summary>
    /// 内存过滤
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public bool Filter(object obj)
    {
      return Filter(obj as RuleFilter);
    }

    /// <summary>
    /// 内存过滤
    /// </summary>
    /// <param name="ruleFilter"></param>
    /// <returns></returns>
    private bool Filter(RuleFilter ruleFilter)
    {
      if (ruleFilter == null)
      {
        return false;
      }
      // HideUnchecked starts false, so every filter is shown until the user hides the unticked
      // ones.
      return !HideUnchecked || ruleFilter.IsSelected;
    }

    #endregion

    #region Override
    #endregion

    #region Commands

    public bool? DialogResult
    {
      get => _dialogResult;
      private set => Set(nameof(DialogResult), ref _dialogResult, value);
    }

    public RelayCommand StartCmd { get; }

    private void Start()
    {
      // Each call clears AllFilters first, so running StartCmd again lists every
      // filter once.
      AllFilters.Clear();
      var allFilters = RuleFilterManager.GetProjectFilters(Workspace.Doc);
      foreach (var ruleFilter in allFilters)
      {
        SetAttr(ruleFilter);
        AllFilters.Add(ruleFilter);
      }
    }

    private void SetAttr(RuleFilter ruleFilter)
    {
      ruleFilter.AssertNotNull(nameof(ruleFilter));
      // Both flags are set before the filter joins AllFilters, so the window's sort on Unusable
      // and Exists has them from the first refresh.
      ruleFilter.Unusable = !RuleFilterManager.IsFilterMatch(ruleFilter);
      ruleFilter.Exists = RuleFilterManager.Exists(ruleFilter.Name);
    }

    public ICommand OkCommand { get; }

    private void OnOk()
    {
      // Setting true ends the dialog; FilterManagerWindowViewModel goes on to import only after a
      // true result.
      DialogResult = true;
    }

    public override void Cleanup()
    {
      Messenger.Default.Unregister(this);
      base.Cleanup();
    }

    #endregion
  }
}
