/*
 * Backs a modal dialog that lists the stored rule filters and lets the user import filters from
 * the Revit project, push selected filters into the project, and delete stored filters. Changing
 * DetectType, KindRank or HideUnusable broadcasts a refresh message, and the view's Filter
 * predicate then checks each RuleFilter against the chosen detection type and rank, marking
 * mismatches Unusable. Imports and deletions go through the filter files on disk and
 * RuleFilterManager. Afterwards AllFilters is reloaded and the changed filters are recorded in
 * Added or Removed, which IsModified reads. AllFilters stays empty until one of the commands
 * reloads it.
 */
using Autodesk.Revit.DB;
using Common;
using global::Detection;
using RevitCommon;
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Common.Collections;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using MvvmDialogs;
using MainUi.ViewModel;

namespace MainUi.Detection
{
  /// <summary>
  /// 过滤器管理窗口ViewModel
  /// </summary>
  public class FilterManagerWindowViewModel : ViewModelBase, IModalDialogViewModel
  {
    #region Constructors

    /// <summary>
    /// C'tor
    /// </summary>
    public FilterManagerWindowViewModel()
    {
      // Added and Removed accumulate over the whole dialog session and nothing here clears them,
      // so IsModified reflects every import and delete since construction.
      AllFilters = new ObservableCollection<RuleFilter>();
      Added = new HashSet<RuleFilter>();
      Removed = new HashSet<RuleFilter>();
      // The field defaults to false, so setting true here is a real change and the setter already
      // sends a RefreshFilterView message during construction.
      HideUnusable = true;
      OkCommand = new RelayCommand(OnOk);
      StartCmd = new RelayCommand(Start);
      GetFiltersCmd = new RelayCommand(GetProjectFilters);
      ApplyFiltersCmd = new RelayCommand(ApplyProjectFilters);
      RemoveFiltersCmd = new RelayCommand(RemoveFilters);
    }

    #endregion

    #region Fields

    private DetectType_ShowInFilterManager _detectType;
    private KindRank_ShowInFilterManager _kindRank;
    private bool _hideUnusable;
    /// <summary>
    /// Holds the view's selection as a non-generic list; RemoveFilters casts each entry to
    /// RuleFilter.
    /// </summary>
    private IList _selectedItems;
    private bool? _dialogResult;

    #endregion

    #region Properties & Indexers

    /// <summary>
    /// 过滤器集合
    /// </summary>
    public ObservableCollection<RuleFilter> AllFilters { get; }

    /// <summary>
    /// 新增的过滤器
    /// </summary>
    public ISet<RuleFilter> Added { get; }

    /// <summary>
    /// 删除的过滤器
    /// </summary>
    public ISet<RuleFilter> Removed { get; }

    /// <summary>
    /// 是否已被修改
    /// </summary>
    /// <returns></returns>
    public bool IsModified()
    {
      // Becomes true once GetProjectFilters has imported or RemoveFilters has deleted at least one
      // filter, even if the same filter ends up in both sets.
      return !Added.IsEmpty() || !Removed.IsEmpty();
    }

    /// <summary>
    /// 要显示的检测类型
    /// </summary>
    public DetectType_ShowInFilterManager DetectType
    {
      get => _detectType;
      set
      {
        // Set returns false when the value is unchanged, so the refresh goes out only on a real
        // change; any recipient registered for the RefreshFilterView token can then re-run the
        // Filter predicate.
        if (!Set(ref _detectType, value)) return;
        Messenger.Default.Send<object>(null, "RefreshFilterView");
      }
    }

    /// <summary>
    /// 要显示的优先级
    /// </summary>
    public KindRank_ShowInFilterManager KindRank
    {
      get => _kindRank;
      set
      {
        if (!Set(ref _kindRank, value)) return;
        Messenger.Default.Send<object>(null, "RefreshFilterView");
      }
    }

    /// <summary>
    /// 是否隐藏不可用过滤器
    /// </summary>
    public bool HideUnusable
    {
      get => _hideUnusable;
      set
      {
        if (!Set(ref _hideUnusable, value)) return;
        Messenger.Default.Send<object>(null, "RefreshFilterView");
      }
    }

    /// <summary>
    /// 所选过滤器
    /// </summary>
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
      // Takes object so it can serve as a collection view's Filter predicate; an item that is not
      // a RuleFilter becomes null and is hidden.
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

      var lastFilterMatch = IsFilterMatch(ruleFilter, DetectType, KindRank);
      // Every tested item gets its Unusable flag rewritten, so the flag follows the latest
      // DetectType and KindRank even when the item stays visible.
      ruleFilter.Unusable = !lastFilterMatch;
      // Example: a filter that fails the match while HideUnusable is false is shown, flagged
      // Unusable; with HideUnusable true it is hidden.
      return !HideUnusable || lastFilterMatch;
    }

    /// <summary>
    /// Maps the dialog's choice onto the detection enum. All has no counterpart and throws, so
    /// IsFilterMatch handles All before it calls this.
    /// </summary>
    private global::Detection.DetectType ToDetectType(DetectType_ShowInFilterManager detectType)
    {
      switch (detectType)
      {
        case DetectType_ShowInFilterManager.Collision:
          return global::Detection.DetectType.Collision;

        case DetectType_ShowInFilterManager.Cross:
          return global::Detection.DetectType.Cross;

        case DetectType_ShowInFilterManager.Parallel:
          return global::Detection.DetectType.Parallel;

        case DetectType_ShowInFilterManager.Opening:
          return global::Detection.DetectType.Opening;

        default:
          throw new ArgumentOutOfRangeException(nameof(detectType));
      }
    }

    /// <summary>
    /// Same mapping for rank; All throws here and is handled earlier in IsFilterMatch.
    /// </summary>
    private global::Detection.KindRank ToKindRank(KindRank_ShowInFilterManager kindRank)
    {
      switch (kindRank)
      {
        case KindRank_ShowInFilterManager.Primary:
          return global::Detection.KindRank.Primary;

        case KindRank_ShowInFilterManager.Secondary:
          return global::Detection.KindRank.Secondary;

        default:
          throw new ArgumentOutOfRangeException(nameof(kindRank));
      }
    }

    private bool IsFilterMatch(RuleFilter ruleFilter, DetectType_ShowInFilterManager detectType,
      KindRank_ShowInFilterManager kindRank)
    {
      ruleFilter.AssertNotNull(nameof(ruleFilter));

      // Picks the RuleFilterManager overload from which of the two choices is All; All with All
      // matches everything without a lookup. Example: Cross with Primary calls
      // IsFilterMatch(ruleFilter, DetectType.Cross, KindRank.Primary), and Cross with All checks
      // only the type.
      switch (DetectType)
      {
        case DetectType_ShowInFilterManager.All:
          switch (KindRank)
          {
            case KindRank_ShowInFilterManager.All:
              return true;

            case KindRank_ShowInFilterManager.Primary:
            case KindRank_ShowInFilterManager.Secondary:
              return RuleFilterManager.IsFilterMatch(ruleFilter, ToKindRank(KindRank));

            default:
              throw new ArgumentOutOfRangeException(nameof(KindRank));
          }

        case DetectType_ShowInFilterManager.Collision:
        case DetectType_ShowInFilterManager.Cross:
        case DetectType_ShowInFilterManager.Parallel:
        case DetectType_ShowInFilterManager.Opening:
          switch (KindRank)
          {
            case KindRank_ShowInFilterManager.All:
              return RuleFilterManager.IsFilterMatch(ruleFilter, ToDetectType(DetectType));

            case KindRank_ShowInFilterManager.Primary:
            case KindRank_ShowInFilterManager.Secondary:
              return RuleFilterManager.IsFilterMatch(ruleFilter, ToDetectType(DetectType), ToKindRank(KindRank));

            default:
              throw new ArgumentOutOfRangeException(nameof(KindRank));
          }


        default:
          throw new ArgumentOutOfRangeException(nameof(DetectType));
      }
    }

    #endregion

    #region Override
    #endregion

    #region Commands

    /// <summary>
    /// MvvmDialogs watches DialogResult on an IModalDialogViewModel and ends the dialog when it is
    /// set; the private setter leaves OnOk as the only place that sets it.
    /// </summary>
    public bool? DialogResult
    {
      get => _dialogResult;
      private set => Set(nameof(DialogResult), ref _dialogResult, value);
    }

    private void RefreshAllFilters()
    {
      // Reloads from RuleFilterManager rather than editing in place, so after each import or
      // delete the list matches what the manager holds.
      AllFilters.Clear();
      AllFilters.AddRange(RuleFilterManager.GetAllRuleFilters());
    }

    public RelayCommand StartCmd { get; }

    private void Start()
    {
      // Resetting both choices to All sends at most two refresh messages, one for each value that
      // actually changes, and then the list is reloaded.
      DetectType = DetectType_ShowInFilterManager.All;
      KindRank = KindRank_ShowInFilterManager.All;
      RefreshAllFilters();
    }

    public RelayCommand GetFiltersCmd { get; }

    private void GetProjectFilters()
    {
      var vm = new GetProjectFiltersWindowViewModel();
      var returnValue = Singleton<ViewModelLocator>.Instance.DialogService.ShowDialog(this, vm);
      // Anything but a true result, such as cancelling or closing, imports nothing.
      if (returnValue != true) return;

      // The user is asked only once: the first selected filter whose name already exists triggers
      // the prompt, and that answer covers every later duplicate. Example: of three selected
      // filters two exist; answering No saves only the new one.
      bool? overWrite = null;
      var toSave = new List<RuleFilter>();
      foreach (var src in vm.AllFilters)
      {
        if (!src.IsSelected) continue;

        if (src.Exists)
        {
          if (!overWrite.HasValue) overWrite = Singleton<ViewModelLocator>.Instance.DialogService.ShowMessageBox(this, "过滤器名称重复，是否覆盖？", "提示",
            MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
          if (overWrite == false) continue;
        }

        // Each accepted filter is written to the XML file at its GetFilePath. Only then is it
        // appended to RuleFilterManager and recorded in Added.
        var filePath = src.GetFilePath();
        FilterIO.SaveFilterModelXml(src.FilterModel, filePath);
        toSave.Add(src);
      }

      RuleFilterManager.AppendRuleFilters(toSave);
      Added.AddRange(toSave);
      RefreshAllFilters();
    }

    public RelayCommand ApplyFiltersCmd { get; }

    private void ApplyProjectFilters()
    {
      var vm = new ApplyProjectFiltersWindowViewModel();
      var returnValue = Singleton<ViewModelLocator>.Instance.DialogService.ShowDialog(this, vm);
      if (returnValue != true) return;

      // Uses the same single duplicate prompt as GetProjectFilters, but only collects the filters
      // and writes no files.
      bool? overWrite = null;
      var toSave = new List<RuleFilter>();
      foreach (var src in vm.AllFilters)
      {
        if (!src.IsSelected) continue;
        
        if (src.Exists)
        {
          if (!overWrite.HasValue) overWrite = Singleton<ViewModelLocator>.Instance.DialogService.ShowMessageBox(this, "过滤器名称重复，是否覆盖？", "提示",
            MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
          if (overWrite == false) continue;
        }

        toSave.Add(src);
      }

      // All imports share one Revit transaction. An exception rolls back every delete and import
      // made so far, shows the error and returns, so the document receives either all the
      // collected filters or none.
      using (var transRun = new Transaction(Workspace.Doc))
      {
        transRun.Start("导入过滤器");

        try
        {
          foreach (var ruleFilter in toSave)
          {
            // Any project filter with the same name is deleted first, so the import does not meet
            // an existing filter of that name.
            FilterUtils.DeleteParameterFilter(Workspace.Doc, ruleFilter.Name);
            FilterUtils.ImportParameterFilter(Workspace.Doc, ruleFilter.FilterModel);
          }
        }
        catch (Exception ex)
        {
          transRun.RollBack();
          Singleton<ViewModelLocator>.Instance.DialogService.ShowMessageBox(this,
            "导入过滤器出错：" + ex.Message,
            "错误", MessageBoxButton.OK, MessageBoxImage.Error);
          return;
        }

        transRun.Commit();
      }

      // The count covers only filters that passed the duplicate prompt, and it is zero if none
      // were selected.
      Singleton<ViewModelLocator>.Instance.DialogService.ShowMessageBox(this, $"完成导入 {toSave.Count} 个过滤器。", "提示");
    }

    public RelayCommand RemoveFiltersCmd { get; }

    private void RemoveFilters()
    {
      // With no selection there is no prompt and nothing changes.
      if (SelectedItems == null || SelectedItems.IsEmpty()) return;

      var selectedCount = SelectedItems.Count;
      if (Singleton<ViewModelLocator>.Instance.DialogService.ShowMessageBox(this, $"你确定要删除这 {selectedCount} 个规则过滤器吗？", "提示",
        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
      {
        return;
      }

      var toRemove = new List<RuleFilter>(); 
      foreach (RuleFilter ruleFilter in SelectedItems)
      {
        var overWrite = false;
        var filePath = ruleFilter.GetFilePath();
        // If a filter's file cannot be deleted, overWrite is set and the filter stays in both
        // AllFilters and the manager. The others are removed from both and added to Removed.
        try
        {
          File.Delete(filePath);
        }
        catch (Exception)
        {
          overWrite = true;
        }
        if (!overWrite)
        {
          AllFilters.Remove(ruleFilter);
          toRemove.Add(ruleFilter);
        }
      }

      RuleFilterManager.RemoveRuleFilters(toRemove);
      Removed.AddRange(toRemove);
      // A filter whose file delete failed was left out of toRemove, so it reappears after this
      // reload.
      RefreshAllFilters();
    }

    public ICommand OkCommand { get; }
    
    private void OnOk()
    {
      DialogResult = true;
    }

    public void CloseWindow(bool dialogResult)
    {
    }

    /// <summary>
    /// Unregisters this instance from the default Messenger, then runs the base cleanup.
    /// </summary>
    public override void Cleanup()
    {
      Messenger.Default.Unregister(this);
      base.Cleanup();
    }
    #endregion
  }
}
