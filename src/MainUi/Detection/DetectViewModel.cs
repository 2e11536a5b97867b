/*
 * Drives a Revit detection pane: the user picks a rule and a range (active view, picked elements
 * or a named selection filter), then runs a one-off detection or switches on continuous auto
 * detection, and can overlay the results as AVF highlights. A one-off run builds a fresh
 * DetectAgent and binds it to a result keyed by document Guid and rule name. It then creates a
 * progress window on Revit's API context and runs the agent on a thread-pool task. Auto detection
 * configures the shared DetectAuto.Agent and reacts to its events. Highlights live in
 * AvfLocateCache and AvfDetectCache objects looked up per document Guid. Messenger messages tie
 * this model to other view models.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Common;
using Common.Collections;
using Detection;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using MainUi.ViewModel;
using RevitCommon;
using UiCommon;
using ArgumentException = Autodesk.Revit.Exceptions.ArgumentException;
using ObjectType = Autodesk.Revit.UI.Selection.ObjectType;

namespace MainUi.Detection
{
    /// <summary>
    /// 检查面板的视图模型。
    /// </summary>
    public class DetectViewModel : ViewModelBase
    {
        /// <summary>
        /// Whether the isolation warning dialog is shown. It is cleared only when the user confirms
        /// a RemindWindow with "don't prompt next" ticked, and it lasts for the life of this view
        /// model.
        /// </summary>
        private bool _showIsolatingSectioningReminding = true;
        /// <summary>
        /// Whether the reminder to continue picking inside linked files is shown. It follows the
        /// same confirm-and-don't-prompt-again rule as the isolation reminder.
        /// </summary>
        private bool _showLinkPickingReminding = true;
        /// <summary>
        /// Backing field for ResultsModel. It is null after Clear until ResetModel reattaches the
        /// shared ResultManager model.
        /// </summary>
        private ResultsModel _resultsModel;
        private IRule _currentRule;
        /// <summary>
        /// The range starts as the active view, so a detection can run before the user touches the
        /// range radio buttons.
        /// </summary>
        private DetectRange _detectRange = DetectRange.View;
        /// <summary>
        /// Backing field for AutoDetecting. It changes only through that setter, because the setter
        /// also starts or ends DetectAuto.
        /// </summary>
        private bool _autoDetecting;
        #region SelectionFilter
        /// <summary>
        /// Item source for the filter combobox. InitSelectionFilters rebuilds it from the
        /// document's selection filters.
        /// </summary>
        private readonly ObservableCollection<string> _allSelectionFilters = new ObservableCollection<string>();
        #endregion

        /// <summary>
        /// The chosen selection filter name. It is copied into the agent only when the range is
        /// Filter, and both detection paths stop with a message if it is null or empty.
        /// </summary>
        private string _selectionFilterName;
        /// <summary>
        /// Controls in Panel.
        /// </summary>

        #region Enabled
        /// <summary>
        /// Rules combobox.
        /// </summary>
        private bool _rulesEnabled = true;

        /// <summary>
        /// 'Detect' button.
        /// </summary>
        private bool _detectEnabled = true;

        /// <summary>
        /// Check Range radio buttons.
        /// </summary>
        private bool _detectRangeEnabled = true;

        /// <summary>
        /// Filter combobox.
        /// Since the filter name also effects the current Detector, place it here.
        /// </summary>
        private bool _filterNameEnabled = true;

        /// <summary>
        /// CheckBox.
        /// </summary>
        private bool _isolatingEnabled = true;
        /// <summary>
        /// Backing field for SectioningEnabled.
        /// </summary>
        private bool _sectioningEnabled = true;
        /// <summary>
        /// 'Rules Manager' button.
        /// </summary>
        private bool _ruleManagerEnabled = true;

        /// <summary>
        /// 'Export' button.
        /// </summary>
        private bool _exportResultEnabled = true;
        #endregion

        /// <summary>
        /// Whether link instances can be picked and linked elements analysed. The AllowPickLink
        /// setter persists it to GuiConfig, and StartCmdExecute reads it back.
        /// </summary>
        private bool _allowPickLink = true;
        /// <summary>
        /// Commands
        /// </summary>

        #region StartCmd Command
        private readonly RelayCommand _startCmd;
        /// <summary>
        /// Enabled, Rules, DetectRange, allSelectionFilters, IsTestEnabled
        /// </summary>
        public RelayCommand StartCmd => _startCmd;
        #endregion StartCmd Command

        #region DetectCmd Command
        /// <summary>
        /// Runs a one-off detection. CanDetect greys it out while a pick is in progress or
        /// detection is disabled during auto detection.
        /// </summary>
        private readonly RelayCommand _detectCmd;
        public RelayCommand DetectCmd => _detectCmd;
        #endregion DetectCmd Command

        /// <summary>
        /// Backing field for the isolation checkbox. The auto path and the manual View-range path
        /// only read it to decide whether to show the warning.
        /// </summary>
        private bool _isolating;
        private bool _sectioning;
        /// <summary>
        /// Backing field for the locate-highlight toggle. Switching it off clears every locate
        /// highlight in the active document.
        /// </summary>
        private bool _avfHighlighting;

        /// <summary>
        /// Creates every command, then registers Messenger handlers. The handlers stay registered
        /// until Cleanup unregisters this instance, so a model that is never cleaned up keeps
        /// receiving messages.
        /// </summary>
        public DetectViewModel()
        {
            _startCmd = new RelayCommand(StartCmdExecute);
            _detectCmd = new RelayCommand(Detect, CanDetect);
            _isolatingChangedCmd = new RelayCommand<bool>(IsolatingChanged);
            _sectioningChangedCmd = new RelayCommand<bool>(SectioningChanged);
            _pickObjectsCmd = new RelayCommand(SelectObjectsV2, CanPickObjects);
            _refreshSelectionFiltersCmd = new RelayCommand(RefreshSelectionFilters);
            _exportCmd = new RelayCommand(ExportResult, CanExportResult);
            _avfHighlightingChangedCmd = new RelayCommand<bool>(AvfHighlightingChanged);
            _avfDetectHighlightingClickCmd = new RelayCommand(AvfDetectHighlightingClick);
            _testCmd = new RelayCommand(Test);

            // Register Messenger.
            Messenger.Default.Register<string>(this, OnReceiveMessage);
            // A null document stops auto detection unconditionally. The auto path itself sends
            // null. A non-null document stops auto detection only when it is the document being
            // analysed.
            Messenger.Default.Register<Document>(this, "StopAutoDetecting", StopAutoDetecting);
            // 文档切换时，清除检查结果高亮
            Messenger.Default.Register<Document>(this, "ClearDetectAvfHighlight", ClearDetectAvfHighlight);
            // 文档重新激活，更新按钮显示
            Messenger.Default.Register<Document>(this, "SwitchDetectAvfHighlight", SwitchDetectAvfHighlight);

            // SelectObjectsV2 sends this message after a successful pick, so picking elements
            // starts a detection straight away.
            Messenger.Default.Register<object>(this, "Detect", Detect);
        }

        /// <summary>
        /// 是否提示“隔离”会影响“视图可见”分析。
        /// </summary>
        private bool ShowIsolatingSectioningReminding
        {
            get => _showIsolatingSectioningReminding;
            set => _showIsolatingSectioningReminding = value;
        }

        /// <summary>
        /// 是否提示继续在链接文件中选取图元。
        /// </summary>
        private bool ShowLinkPickingReminding
        {
            get => _showLinkPickingReminding;
            set => _showLinkPickingReminding = value;
        }

        #region IsolatingChangedCmd Command
        public bool Isolating
        {
            get => _isolating;
            set
            {
                // Returns early on an unchanged value, so re-binding the same value never shows
                // the warning dialog.
                if (_isolating == value) return;

                // The warning is shown only when isolation is being switched on during auto
                // detection of a 3D view in View range. Switching it off never prompts.
                if (value && AutoDetecting)
                {
                    if (DetectAuto.Agent.DetectRange == DetectRange.View && DetectAuto.Agent.View is View3D &&
                        ShowIsolatingSectioningReminding)
                    {
                        RemindWindow window = new RemindWindow("请注意启用“隔离”会影响“视图可见”分析的准确性！");
                        Workspace.RevitWindow.SetWpfOwner(window);
                        bool? result = window.ShowDialog();
                        // ShowDialog returns true only on confirmation. Closing the dialog
                        // otherwise leaves the reminder enabled.
                        if (result == true)
                            ShowIsolatingSectioningReminding = !window.NotPromptNext;
                    }
                }

                // The value is stored whatever the user answered in the dialog. The reminder is
                // informational and does not veto the change.
                _isolating = value;
                RaisePropertyChanged(nameof(Isolating));
            }
        }
        private readonly RelayCommand<bool> _isolatingChangedCmd;
        public RelayCommand<bool> IsolatingChangedCmd => _isolatingChangedCmd;

        private void IsolatingChanged(bool args)
        {
        }
        #endregion IsolatingChangedCmd Command
        #region SectioningChangedCmd Command
        public bool Sectioning
        {
            get => _sectioning;
            set
            {
                if (_sectioning == value) return;

                _sectioning = value;
                RaisePropertyChanged(nameof(Sectioning));
            }
        }
        private readonly RelayCommand<bool> _sectioningChangedCmd;
        public RelayCommand<bool> SectioningChangedCmd => _sectioningChangedCmd;

        private void SectioningChanged(bool args)
        {
        }
        #endregion SectioningChangedCmd Command
        #region AvfHighlightingChangedCmd Command
        public bool AllowPickLink
        {
            get => _allowPickLink;
            set
            {
                // Set's result is ignored, so GuiConfig is written even when the value did not
                // change.
                Set(ref _allowPickLink, value);
                Workspace.GuiConfig.DetectPaneAllowLink = value;
            }
        }
        public bool AvfHighlighting
        {
            get => _avfHighlighting;
            set => Set(ref _avfHighlighting, value);
        }
        private readonly RelayCommand<bool> _avfHighlightingChangedCmd;
        public RelayCommand<bool> AvfHighlightingChangedCmd => _avfHighlightingChangedCmd;

        private void AvfHighlightingChanged(bool args)
        {
            // Only the uncheck (false) acts. Checking the box draws nothing here, because locate
            // highlights are added elsewhere.
            if (args) return;
            // 关闭结果高亮
            ExternalEventHelper.Invoke(app =>
            {
                CmdAid cmdAid = new CmdAid(app);
                View view = cmdAid.View;
                if (view == null)
                    return;
                RemoveAllLocateAvfHighlight(view.Document);
            });
        }

        /// <summary>
        /// 删除当前视图中定位高亮
        /// </summary>
        [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute")]
        internal static void RemoveLocateAvfHighlight(View view)
        {
            // Removes only this view's locate highlight. It resolves the cache by document Guid
            // and then by view id, and it throws DocumentHasNoGuidException when the document has
            // no Guid.
            view.AssertNotNull(nameof(view));

            Document doc = view.Document;
            if (!DocInfoManager.TryGetGuid(doc, out Guid docGuid))
                throw new DocumentHasNoGuidException("文档没有 Guid");
            docGuid.AssertNotEmpty(nameof(docGuid));

            AvfLocateCache cache = AvfCacheManager.GetAvfLocateCache(docGuid);
            // A missing cache or missing view entry means the view has no locate highlight, so the
            // method returns without refreshing views.
            if (cache == null)
                return;

            ICollection<int> primitives = cache.GetPrimitives(view.Id);
            if (primitives == null)
                return;

            // Primitives are removed before the cache entry. Dropping the entry first would lose
            // the ids needed to remove them.
            AvfUtils.RemovePrimitives(view, primitives);

            // 从缓存中移除定位高亮的视图
            cache.Remove(view.Id);

            // The view refresh happens only when the document has an open UIDocument.
            UIDocument uiDoc = view.Document.GetUiDocument();
            uiDoc?.UpdateAllOpenViews();
        }

        /// <summary>
        /// 删除结果高亮
        /// </summary>
        [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute")]
        internal static void RemoveAllLocateAvfHighlight(Document doc, ICollection<Guid> recordUniqueIds)
        {
            // Clears locate highlights only when the record they belong to (cache.RecordUniqueId)
            // is among recordUniqueIds. For example, deleting records {a, b} clears a highlight on
            // record b but leaves one on record c.
            doc.AssertNotNull(nameof(doc));
            recordUniqueIds.AssertNotNull(nameof(recordUniqueIds));

            if (!DocInfoManager.TryGetGuid(doc, out Guid uniqueId))
                throw new DocumentHasNoGuidException("文档没有 Guid");

            AvfLocateCache cache = AvfCacheManager.GetAvfLocateCache(uniqueId);
            if (cache == null)
                return;

            // 当前文档是否有结果高亮
            if (!recordUniqueIds.Contains(cache.RecordUniqueId))
                return;

            // 清除结果高亮
            ICollection<ElementId> viewIds = cache.GetAllViewIds();
            // Views that no longer resolve, for example deleted ones, are skipped, but their
            // entries still go away with cache.Clear below.
            foreach (var viewId in viewIds)
            {
                View view = doc.GetElement(viewId) as View;
                if (view == null)
                    continue;
                ICollection<int> primitives = cache.GetPrimitives(view.Id);
                AvfUtils.RemovePrimitives(view, primitives);
            }

            cache.Clear();

            UIDocument uiDoc = doc.GetUiDocument();
            uiDoc?.UpdateAllOpenViews();
        }

        /// <summary>
        /// Unfiltered variant: clears every locate highlight in every cached view of the document,
        /// whatever record it belongs to.
        /// </summary>
        private static void RemoveAllLocateAvfHighlight(Document doc)
        {
            doc.AssertNotNull(nameof(doc));

            if (!DocInfoManager.TryGetGuid(doc, out Guid uniqueId))
                throw new DocumentHasNoGuidException("文档没有 Guid");

            AvfLocateCache cache = AvfCacheManager.GetAvfLocateCache(uniqueId);
            if (cache == null)
                return;

            ICollection<ElementId> viewIds = cache.GetAllViewIds();
            foreach (var viewId in viewIds)
            {
                View view = doc.GetElement(viewId) as View;
                if (view == null)
                    continue;
                ICollection<int> primitives = cache.GetPrimitives(view.Id);
                AvfUtils.RemovePrimitives(view, primitives);
            }

            cache.Clear();

            UIDocument uiDoc = doc.GetUiDocument();
            uiDoc?.UpdateAllOpenViews();
        }
        #endregion AvfHighlightingChangedCmd Command

        /// <summary>
        /// Label shown in the highlight-view box whenever no view name is set. AvfHighlightViewName
        /// falls back to it for blank input.
        /// </summary>
        private const string _defaultViewName = "结果高亮";
        private bool _avfDetectHighlighting;
        private string _avfHighlightViewName = _defaultViewName;

        /// <summary>
        /// Worked cases: auto detection is off, so nothing happens; doc is null, so it stops
        /// silently; doc has the same path as the agent's document, so the user is told and it
        /// stops; doc is any other document, so auto detection keeps running.
        /// </summary>
        private void StopAutoDetecting(Document doc)
        {
            if (!AutoDetecting)
                return;

            if (doc != null)
            {
                // Documents are matched by PathName with an ordinal comparison rather than by
                // instance.
                if (doc.PathName.OrdinalEquals(DetectAuto.Agent?.Doc.PathName))
                {
                    // 当前文档分析中
                    UiUtil.ShowMessageBox("基于文档 [" + doc.Title + "] 的自动分析处于打开状态，将关闭自动分析。");
                }
                else
                {
                    return;
                }
            }

            // Going through the property runs EndAutoDetect, which unsubscribes the DetectAuto
            // events and re-enables the controls. The setter's authorization check applies here as
            // well.
            AutoDetecting = false;
        }

        /// <summary>
        /// 清空定位辅助窗口中的结果 Revit 图元。
        /// </summary>
        private void ClearLocateAssist()
        {
            // 清空定位辅助窗口中的结果
            ViewModelLocator viewModelLocator = Singleton<ViewModelLocator>.Instance;
            // Empties the results shown in the locate-assist window, so stale elements from a
            // previous run cannot be located against a new result.
            viewModelLocator.Result.ClearLocateAssist();
        }
        public void Clear()
        {
            // Clears the attached results model before detaching it, then clears the result pane
            // through the shared ViewModelLocator.
            ResultsModel?.Clear();
            ResultsModel = null;
            // 清空定位辅助窗口中的结果
            ViewModelLocator viewModelLocator = Singleton<ViewModelLocator>.Instance;
            viewModelLocator.Result.Clear();
        }

        public void ResetModel()
        {
            Clear();
            // Clear sets ResultsModel to null, and this line then reattaches the shared model.
            // Call it rather than Clear alone when the pane should keep working.
            ResultsModel = ResultManager.ResultsModel;
        }
        public ResultsModel ResultsModel
        {
            get => _resultsModel;
            set => Set(ref _resultsModel, value);
        }

        /// <summary>
        /// 所以的扫描规则
        /// </summary>
        public IList<IRule> AllRules
        {
            get
            {
                // Each read of AllRules reloads the rules from RuleManager, so raising a change
                // notification for AllRules is how the combobox gets fresh rules.
                try
                {
                    RuleManager.LoadRules();
                }
                catch (Exception e)
                {
                    // A load failure is shown to the user but is not rethrown. Whatever RulesModel
                    // holds is still returned to the binding.
                    UiUtil.ShowMessageBox(e.Message);
                }

                return RuleManager.RulesModel.AllRules;
            }
        }

        /// <summary>
        /// 当前扫描规则
        /// </summary>
        public IRule CurrentRule
        {
            get => _currentRule;
            set => Set(ref _currentRule, value);
        }

        /// <summary>
        /// Revit扫描范围
        /// </summary>
        public DetectRange DetectRange
        {
            get => _detectRange;
            set => Set(ref _detectRange, value);
        }

        /// <summary>
        /// Show detection result.
        /// Set result to ResultControl in MainPanel.
        /// </summary>
        /// <param name="result"></param>
        public void SetResult(IResult result)
        {
            ViewModelLocator viewModelLocator = Singleton<ViewModelLocator>.Instance;
            viewModelLocator.Result.SetResult(result);
        }

        /// <summary>
        /// 刷新当前结果
        /// </summary>
        public void RefreshCurrentResult()
        {
            // Family documents and documents without a Guid have no result, so the pane is left
            // unchanged for them.
            if (Workspace.Doc.IsFamilyDocument)
                return;
            if (!DocInfoManager.TryGetGuid(Workspace.Doc, out Guid guid))
                return;
            if (CurrentRule != null && guid != Guid.Empty && ResultsModel != null)
            {
                // Results are keyed by document Guid and rule name. Switching rule or document
                // therefore shows that pair's own result and creates an empty one the first time.
                IResult result = this.ResultsModel.GetOrCreateResult(guid, CurrentRule.Name);
                SetResult(result);
            }
        }

        #region Auto detection
        /// <summary>
        /// True if launch the auto detection.
        /// </summary>
        public bool AutoDetecting
        {
            get => _autoDetecting;
            set
            {
                // When authorization fails, the backing field is not touched and no notification
                // is raised.
                if (!CommandBase.CheckAuthorization()) return;

                // Set returns false on an unchanged value, so starting and ending happen only on a
                // real transition and never twice in a row.
                if (!Set(ref _autoDetecting, value))
                    return;

                if (value)
                    StartAutoDetect();
                else
                    EndAutoDetect();
            }
        }
        private void StartAutoDetect()
        {
            // Locks the rule, range, filter, detect and rule-manager controls while auto detection
            // runs. EndAutoDetect unlocks them.
            RulesEnabled = DetectEnabled = RuleManagerEnabled = DetectRangeEnabled = FilterNameEnabled = false;

            // Configuration and start run inside Revit's API context. When this method returns,
            // auto detection has only been queued.
            ExternalEventHelper.Invoke(app =>
            {
                CmdAid cmdAid = new CmdAid(app);
                if (!DocInfoManager.TryGetGuid(cmdAid.Doc, out Guid docGuid))
                    throw new DocumentHasNoGuidException("文档没有 Guid");

                // The shared agent is reused between runs, so it is cleared first to drop the
                // previous run's rules and elements.
                DetectAuto.Agent.Clear();
                DetectAuto.Agent.Doc = cmdAid.Doc;
                DetectAuto.Agent.DetectRange = DetectRange;
                DetectAuto.Agent.RevitLink = AllowPickLink;
                DetectAuto.Agent.DetectView = cmdAid.UiDoc.ActiveGraphicalView;
                switch (DetectRange)
                {
                    case DetectRange.Selection:
                        // An empty pick list cancels the start. Sending StopAutoDetecting with a
                        // null document turns AutoDetecting off through its setter, which
                        // re-enables the controls. Because this return comes before the event
                        // subscriptions, the unsubscriptions in EndAutoDetect have nothing to
                        // remove.
                        if (_pickedObjects.IsEmpty())
                        {
                            RevitCommon.Util.ShowMessageBox("没有选中任何构件，无法执行分析。");
                            Messenger.Default.Send<Document>(null, "StopAutoDetecting");
                            return;
                        }
                        DetectAuto.Agent.SelectedElements.Clear();
                        DetectAuto.Agent.SelectedElements.AddRange(_pickedObjects);
                        break;
                    case DetectRange.Filter:
                        DetectAuto.Agent.SelectionFilterName = SelectionFilterName;
                        // A missing name means no filter exists or none is chosen. The run is
                        // cancelled the same way as an empty selection.
                        if (DetectAuto.Agent.SelectionFilterName.IsNullOrEmpty())
                        {
                            // 没有选择过滤器
                            UiUtil.ShowMessageBox("请先在Revit中创建选择过滤器，并在下拉列表中选择。", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                            Messenger.Default.Send<Document>(null, "StopAutoDetecting");
                            return;
                        }
                        SelectionFilterElement selFilter = FilterUtils.GetSelectionFilter(cmdAid.Doc, DetectAuto.Agent.SelectionFilterName);
                        // The name may refer to a filter that was deleted in Revit after the
                        // combobox was filled.
                        if (selFilter == null)
                        {
                            // 选择过滤器不存在
                            UiUtil.ShowMessageBox("选择过滤器不存在，请重新选择。", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                            Messenger.Default.Send<Document>(null, "StopAutoDetecting");
                            return;
                        }
                        break;
                    case DetectRange.View:
                        // In auto View range, the warning depends only on the checkbox, not on
                        // whether the view actually has isolation active.
                        if (ShowIsolatingSectioningReminding && Isolating)
                        {
                            RemindWindow window = new RemindWindow("请注意启用“隔离”会影响“视图可见”分析的准确性！");
                            Workspace.RevitWindow.SetWpfOwner(window);
                            bool? result = window.ShowDialog();
                            if (result == true)
                                ShowIsolatingSectioningReminding = !window.NotPromptNext;
                        }
                        DetectAuto.Agent.View = DetectAuto.Agent.DetectView;
                        break;
                }

                // The rule is paired with its result for this document, so the agent writes
                // records straight into the object the result pane shows.
                IResult result1 = ResultManager.ResultsModel.GetOrCreateResult(docGuid, CurrentRule.Name);
                DetectAuto.Agent.Rules.Add(Pair.Create(CurrentRule, result1));

                // The handlers are attached before DetectAuto.Start, so the first events of the
                // run are received.
                DetectAuto.Beginning += Detect_AutoBeginning;
                DetectAuto.FirstHandlingCompleted += Detect_AutoFirstHandlingCompleted;
                DetectAuto.EachHandlingCompleted += Detect_AutoEachHandlingCompleted;
                DetectAuto.Ended += Detect_AutoEnded;

                // Clearing the reused result removes records from any earlier run before the pane
                // is bound to it.
                result1.Clear();
                SetResult(result1);

                ClearLocateAssist();
                DetectAuto.Start();
            });
        }
        /// <summary>
        /// 自动扫描结束，重新显示隐藏的按钮
        /// </summary>
        private void EndAutoDetect()
        {
            // End is queued on the API context while the handlers are removed immediately, so
            // events raised before End actually runs are not handled.
            ExternalEventHelper.Invoke(app => DetectAuto.End());
            DetectAuto.Beginning -= Detect_AutoBeginning;
            DetectAuto.FirstHandlingCompleted -= Detect_AutoFirstHandlingCompleted;
            DetectAuto.EachHandlingCompleted -= Detect_AutoEachHandlingCompleted;
            DetectAuto.Ended -= Detect_AutoEnded;

            RulesEnabled = DetectEnabled = RuleManagerEnabled = DetectRangeEnabled = FilterNameEnabled = true;
        }

        private void Detect_AutoBeginning(object sender, AutoBeginningEventArgs e)
        {
            View view = e.Doc.ActiveView;
            View3D view3D = view as View3D;
        }

        /// <summary>
        /// Full redraw after the first pass: old detect highlights are removed and the whole
        /// displayed result is highlighted again. It is skipped when highlighting is off, so
        /// results appear faster.
        /// </summary>
        private void Detect_AutoFirstHandlingCompleted(object sender, FirstHandlingCompletedEventArgs e)
        {
            // 自动分析过程中跳过定位辅助启动过程，以便更快反馈分析结果。
            if (!AvfDetectHighlighting)
                return;

            RemoveAllDetectAvfHighlight(e.Doc);
            ShowDetectAvfHighlight(e.Doc);
        }

        private void Detect_AutoEachHandlingCompleted(object sender, EachHandlingCompletedEventArgs e)
        {
            // First holds records added since the last pass and Second holds records that
            // disappeared.
            IList<IResultRecord> incrementAdded = e.IncrementRecords.First;
            IList<IResultRecord> incrementRemoved = e.IncrementRecords.Second;

            if (!DocInfoManager.TryGetGuid(e.Doc, out Guid guid))
                throw new DocumentHasNoGuidException("文件没有 Guid。");

            // 查找当前文档的缓存结构。
            AvfDetectCache cache = AvfCacheManager.GetAvfDetectCache(guid);
            // A detect cache exists only after highlighting has been switched on for this document
            // through AvfDetectHighlightingClick, so without one the increments are not drawn.
            if (cache == null)
            {
                return;
            }

            // 1. Remove non-existent highlights.
            foreach (var record in incrementRemoved)
            {
                // Removals are applied before additions, so a record reported in both lists ends
                // up highlighted.
                cache.RemoveHighlight(record.UniqueId);
            }

            // 2. Add highlight for new records.
            foreach (var record in incrementAdded)
            {
                // Draws the record in the cached highlight view. A null primitive list means
                // nothing was drawn, and nothing is cached for that record.
                IList<int> solidPrimitive = LocateUtils.AvfHighlight(record, cache.View, out Solid solid);
                if (solidPrimitive != null)
                    cache.Add(record.UniqueId, solidPrimitive);
            }

            // 3. Update highlights
            Workspace.UiDoc.UpdateAllOpenViews();
        }

        /// <summary>
        /// When DetectAuto ends on its own, this routes through the same null-document
        /// StopAutoDetecting message, so the toggle, the event handlers and the controls are reset
        /// in one place.
        /// </summary>
        private void Detect_AutoEnded(object sender, AutoEndedEventArgs e)
        {
            Messenger.Default.Send<Document>(null, "StopAutoDetecting");
        }
        #endregion Auto detection

        #region SelectionFilter
        /// <summary>
        /// ComboBox item source.
        /// </summary>
        public ObservableCollection<string> AllSelectionFilters => _allSelectionFilters;

        /// <summary>
        /// Current selection filter name.
        /// </summary>
        public string SelectionFilterName
        {
            get => _selectionFilterName;
            set => Set(ref _selectionFilterName, value);
        }

        /// <summary>
        /// Init selection filter name listing. 
        /// If there is a filter named same with that of Settings file, set it as current item, 
        /// otherwise select the first item by default.
        /// </summary>
        public void InitSelectionFilters()
        {
            // Worked case: filters C, A, B with C previously chosen gives the list A, B, C with C
            // kept. If D was chosen, A is selected. With no filters at all, the name becomes null.
            string oldName = SelectionFilterName;
            AllSelectionFilters.Clear();
            IEnumerable<SelectionFilterElement> selFilters =
                FilterUtils.GetAllSelectionFilters(Workspace.Doc).OrderBy(f => f.Name, StringComparer.Ordinal);
            selFilters.ForEach(AddSelectionFilter);

            // Set Current FilterName.
            if (string.IsNullOrEmpty(oldName))
            {
                // Select the first item if FilterNameInSettings is not set.
                SelectionFilterName = AllSelectionFilters.FirstOrDefault();
            }
            else
            {
                if (AllSelectionFilters.Contains(oldName))
                    SelectionFilterName = oldName;
                else
                    // Select the first item if oldName is not in the ComboBox item source.
                    SelectionFilterName = AllSelectionFilters.FirstOrDefault();
            }
        }

        /// <summary>
        /// Add the filter name to the ComboBox item source, except the current selection filter.
        /// </summary>
        private void AddSelectionFilter(SelectionFilterElement filter)
        {
            // The filter named AppContext.Global.CurrentSelectionFilter is never offered in the
            // combobox.
            if (!filter.Name.Equals(AppContext.Global.CurrentSelectionFilter, StringComparison.Ordinal))
                AllSelectionFilters.Add(filter.Name);
        }
        #endregion

        #region Enabled
        /// <summary>
        /// Rules combobox.
        /// </summary>
        public bool RulesEnabled
        {
            get => _rulesEnabled;
            set => Set(ref _rulesEnabled, value);
        }

        /// <summary>
        /// 'Detect' button.
        /// </summary>
        public bool DetectEnabled
        {
            get => _detectEnabled;
            set => Set(ref _detectEnabled, value);
        }

        /// <summary>
        /// Check Range radio buttons.
        /// </summary>
        public bool DetectRangeEnabled
        {
            get => _detectRangeEnabled;
            set => Set(ref _detectRangeEnabled, value);
        }

        /// <summary>
        /// Filter combobox.
        /// Since the filter name also effects the current Detector, place it here.
        /// </summary>
        public bool FilterNameEnabled
        {
            get => _filterNameEnabled;
            set => Set(ref _filterNameEnabled, value);
        }

        /// <summary>
        /// CheckBox.
        /// </summary>
        public bool IsolatingEnabled
        {
            get => _isolatingEnabled;
            set => Set(ref _isolatingEnabled, value);
        }
        public bool SectioningEnabled
        {
            get => _sectioningEnabled;
            set => Set(ref _sectioningEnabled, value);
        }
        /// <summary>
        /// 'Rules Manager' button.
        /// </summary>
        public bool RuleManagerEnabled
        {
            get => _ruleManagerEnabled;
            set => Set(ref _ruleManagerEnabled, value);
        }

        /// <summary>
        /// 'Export' button.
        /// </summary>
        public bool ExportResultEnabled
        {
            get => _exportResultEnabled;
            set => Set(ref _exportResultEnabled, value);
        }
        #endregion
        #region SelectObjects Command
        private readonly RelayCommand _pickObjectsCmd;
        public RelayCommand PickObjectsCmd => _pickObjectsCmd;

        /// <summary>
        /// Host elements and linked elements from the last successful pick. Selection-range
        /// detection reads it. It is emptied at the start of every pick, so a cancelled pick leaves
        /// it empty.
        /// </summary>
        private readonly List<ElemWrap> _pickedObjects = new List<ElemWrap>();

        /// <summary>拾取参与分析的图元。</summary>
        private void SelectObjectsV2()
        {
            // Clearing first means a cancelled or failed pick never leaves an earlier pick behind.
            _pickedObjects.Clear();

            Document doc = Workspace.Doc;
            UIDocument uiDoc = Workspace.UiDoc;
            // The pick filter comes from the current rule, so only element types that rule
            // analyses can be picked. CurrentRule must be set.
            SelectionFilter filter = CurrentRule.CreateSelectionFilter();
            filter.AllowLinkInstance = AllowPickLink;

            #region 启动选取
            // Picking repeats until the pick includes host elements, or the user cancels, which
            // returns.
            while (true)
            {
                MultiPicker picker = new MultiPicker(uiDoc);
                picker.Filter = filter;
                picker.Prompt = "拾取参与分析的图元，右键、空格或回车完成。";
                PickerResult result = picker.Execute();
                if (result != PickerResult.Succeeded)
                    return;

                var pickedData = picker.PickedData;
                PickedData linkPickedData = null;

                // Host elements were picked. This falls through to the optional linked-element
                // pass.
                if (pickedData.HostElemWraps.IsNotEmpty())
                {
                    // 选择了项目中的图元
                }
                else if (pickedData.LinkInstanceWraps.IsNotEmpty())
                {
                    // 没有选择项目中的图元，只选择了链接文件
                    MessageBox.Show("不可分析纯链接文件，必须含有当前项目中的图元，请重新选择。");
                    continue;
                }
                else
                {
                    MessageBox.Show("未选取任何图元，请重新选择。");
                    continue;
                }

                // Picking a link instance alongside host elements starts a second pass to choose
                // elements inside those links.
                if (pickedData.LinkInstanceWraps.IsNotEmpty())
                {
                    #region 选择链接文件中的图元

                    if (ShowLinkPickingReminding)
                    {
                        RemindWindow window = new RemindWindow("请继续在链接文件中选取需要参与分析的图元。");
                        Workspace.RevitWindow.SetWpfOwner(window);
                        bool? remindResult = window.ShowDialog();
                        if (remindResult == true)
                            ShowLinkPickingReminding = !window.NotPromptNext;
                    }

                    uiDoc.UpdateAllOpenViews();

                    MultiPicker linkPicker = new MultiPicker(uiDoc);
                    // Restricts the second pass to the link instances chosen in the first, reusing
                    // the same rule filter.
                    filter.SetAllowedLinkIds(pickedData.LinkInstanceIds);
                    linkPicker.Filter = filter;
                    linkPicker.PickObjType = ObjectType.LinkedElement;
                    linkPicker.Prompt = "拾取链接文件中的图元，右键、空格或回车完成。";
                    PickerResult result1 = linkPicker.Execute();
                    // Cancelling the linked pass returns with _pickedObjects still empty, so the
                    // host elements from the first pass are discarded too.
                    if (result1 != PickerResult.Succeeded)
                        return;
                    linkPickedData = linkPicker.PickedData;

                    #endregion 选择链接文件中的图元

                }

                _pickedObjects.AddRange(pickedData.HostElemWraps);
                if (linkPickedData != null)
                    _pickedObjects.AddRange(linkPickedData.LinkElemWraps);

                // ViewModel之间联动
                Messenger.Default.Send<object>(null, "Detect");

                break;
            }
            #endregion

        }

        /// <summary>
        /// Enabled only while the detection pane is shown, detection is allowed and no pick is
        /// already running.
        /// </summary>
        private bool CanPickObjects()
        {
            try
            {
                DockablePane pane = Workspace.UiApp.GetDockablePane(AppContext.Global.DetectPaneId);
                if (pane.IsShown())
                    return this.DetectEnabled && !PickingTracker.IsPicking;
                else
                    return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
        #endregion SelectObjects Command

        #region RefreshSelectionFilters Command
        private readonly RelayCommand _refreshSelectionFiltersCmd;
        public RelayCommand RefreshSelectionFiltersCmd => _refreshSelectionFiltersCmd;

        private void RefreshSelectionFilters()
        {
            // Only the Filter range uses the filter list, so refreshing in other ranges does
            // nothing.
            if (DetectRange == DetectRange.Filter)
            {
                InitSelectionFilters();
            }
        }
        #endregion RefreshSelectionFilters Command

        #region Export Command
        private readonly RelayCommand _exportCmd;
        public RelayCommand ExportCmd => _exportCmd;

        /// <summary>
        /// Export detection results to Excel file.
        /// </summary>
        private void ExportResult()
        {
            ViewModelLocator viewModelLocator = Singleton<ViewModelLocator>.Instance;
            viewModelLocator.Result.Export();
        }
        /// <summary>
        /// Export availability is decided entirely by the shared result view model.
        /// </summary>
        private bool CanExportResult()
        {
            ViewModelLocator viewModelLocator = Singleton<ViewModelLocator>.Instance;
            return viewModelLocator.Result.CanExport();

        }
        #endregion Export Command

        #region Test Command
        private readonly RelayCommand _testCmd;
        public RelayCommand TestCmd => _testCmd;

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        [SuppressMessage("ReSharper", "RedundantArgumentDefaultValue")]
        [SuppressMessage("ReSharper", "UnusedLocal.Local")]
        private void Test()
        {
        }
        #endregion Test Command

        public override void Cleanup()
        {
            // Unregisters first, so no message can arrive while the results are being cleared.
            Messenger.Default.Unregister(this);
            Clear();
            base.Cleanup();
        }

        private void OnReceiveMessage(string message)
        {
            // "RulesChanged" makes the rules combobox re-read AllRules, which reloads the rules.
            // Any other string message is ignored.
            if (message.Equals("RulesChanged", StringComparison.Ordinal))
            {
                RaisePropertyChanged(nameof(AllRules));
            }
        }

        /// <summary>
        /// control initial.
        /// </summary>
        private void StartCmdExecute()
        {
            // The notification is raised before CurrentRule is set, so the combobox holds the
            // freshly loaded list when the first rule, or null if there are none, is selected.
            RaisePropertyChanged(nameof(AllRules));
            CurrentRule = AllRules.FirstOrDefault();
            InitSelectionFilters();

            // Isolation and sectioning always start unchecked, while AllowPickLink is restored
            // from the saved GUI config.
            Isolating = false;
            Sectioning = false;
            AllowPickLink = Workspace.GuiConfig.DetectPaneAllowLink;
        }

        /// <summary>
        /// Detect.
        /// </summary>
        /// <param name="param"></param>
        private void Detect(object param)
        {
            // Adapter with the signature the Messenger handler needs. The parameter is ignored.
            Detect();
        }
        /// <summary>
        /// Checks run in order: rule chosen, authorization, document Guid, then range-specific
        /// input. Each failure returns before anything is shown or started, except a missing Guid,
        /// which throws.
        /// </summary>
        private void Detect()
        {
            if (CurrentRule == null)
            {
                UiUtil.ShowMessageBox("没有选择任何检查规则，无法检查。");
                return;
            }

            if (!CommandBase.CheckAuthorization())
                return;

            Document doc = Workspace.Doc;
            if (!DocInfoManager.TryGetGuid(doc, out Guid uniqueId))
                throw new DocumentHasNoGuidException("文档没有 Guid");

            // A fresh agent is built for each manual run, unlike auto detection, which reuses
            // DetectAuto.Agent.
            DetectAgent agent = new DetectAgent();
            IResult result = ResultManager.ResultsModel.GetOrCreateResult(uniqueId, CurrentRule.Name);
            // Reset before setup, so a 3D export context from an earlier run is not used when this
            // run is not a 3D View-range run.
            Detector.ViewExportContext = null;

            agent.Doc = doc;
            agent.DetectRange = DetectRange;
            agent.RevitLink = AllowPickLink;
            agent.DetectView = doc.ActiveView;
            switch (DetectRange)
            {
                case DetectRange.Selection:
                    // Selection range needs a prior pick through SelectObjectsV2, and an empty
                    // pick stops with a message.
                    if (_pickedObjects.IsEmpty())
                    {
                        RevitCommon.Util.ShowMessageBox("没有选中任何构件，无法执行分析。");
                        return;
                    }
                    // 添加所选构件
                    agent.SelectedElements.AddRange(_pickedObjects);
                    break;
                case DetectRange.Filter:
                    // 选择区域需要选择过滤器名称，“选择集”不需要是因为可在 Revit 界面中即时选择，而选择过滤器需要在当前文档中创建。
                    agent.SelectionFilterName = SelectionFilterName;
                    if (agent.SelectionFilterName.IsNullOrEmpty())
                    {
                        UiUtil.ShowMessageBox("请先在Revit中创建选择过滤器，并在下拉列表中选择。", "提示",
                            MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                    // 选择过滤器不存在
                    SelectionFilterElement selFilter = FilterUtils.GetSelectionFilter(doc, agent.SelectionFilterName);
                    if (selFilter == null)
                    {
                        UiUtil.ShowMessageBox("选择过滤器不存在，请重新选择。", "提示", MessageBoxButton.OK,
                            MessageBoxImage.Information);
                        return;
                    }
                    break;
                case DetectRange.View:
                    View activeView = doc.ActiveView;
                    // 提示
                    if (ShowIsolatingSectioningReminding && Isolating && activeView.IsTemporaryHideIsolateActive())
                    {
                        RemindWindow window = new RemindWindow("请注意启用“隔离”会影响“视图可见”分析的准确性！");
                        Workspace.RevitWindow.SetWpfOwner(window);
                        bool? result1 = window.ShowDialog();
                        if (result1 == true)
                            ShowIsolatingSectioningReminding = !window.NotPromptNext;
                    }
                    agent.View = activeView;
                    break;
            }

            // One rule paired with its result. The agent fills this result, and SetResult below
            // shows it.
            agent.Rules.Add(Pair.Create(CurrentRule, result));

            // The result is bound before the run, so the pane shows the object the agent fills.
            SetResult(result);

            // 清空定位辅助窗口中的结果
            ClearLocateAssist();

            // For a 3D active view in View range, the export context is obtained on the API
            // context and stored in the static Detector.ViewExportContext. Detect_ resets it to
            // null in its finally block.
            if (DetectRange == DetectRange.View)
            {
                View3D view3D = agent.View as View3D;
                if (view3D != null)
                {
                    ExternalEventHelper.Invoke(app =>
                    {
                        Detector.ViewExportContext = view3D.GetExportContext();
                    });
                }
            }

            ExternalEventHelper.Invoke((a) =>
            {
                // The progress window is created on the API context before the background task
                // starts, so Detect_ can read its cancellation state.
                ProgressManager.Create("正在分析", true, false);

                // The task is not awaited here. Detect_ catches its own exceptions and closes the
                // progress window itself.
                Task task = Detect_(agent);

                ProgressManager.Show();
            });
        }

        /// <summary>
        /// 分析
        /// </summary>
        private async Task Detect_(DetectAgent agent)
        {
            // When the progress window has a cancel token, it is passed to Task.Run. The token
            // only stops the work from starting if cancellation was requested before the start,
            // because DetectCore itself does not receive it.
            try
            {
                // 确保取消按钮设定了值。
                if (ProgressManager.CanCancel())
                {
                    // 长时间执行应放在Task.Run中，否则会堵塞UI线程。
                    await Task.Run(() => DetectCore(agent), ProgressManager.CancellationTokenSource.Token);
                }
                else
                {
                    await Task.Run(() => DetectCore(agent));
                }
            }
            catch (Exception e)
            {
                // Any failure, including a TaskCanceledException from an early cancel, is logged
                // and shown to the user rather than rethrown.
                string logMessage = "检查过滤中发生异常：" + e.Message;
                Logger.Error(logMessage);
                MessageBox.Show(logMessage);
            }
            finally
            {
                // 必须在 finally 中释放这些静态对象，否则会影响之后的检查过滤。
                // 关闭进度条。
                Detector.ViewExportContext = null;
                // Runs on success, failure and cancel alike, so the static export context and the
                // progress window never leak into the next detection.
                ProgressManager.Close();
            }
        }

        /// <summary>
        /// 执行分析，并在启用结果高亮时显示检查结果高亮。
        /// </summary>
        private void DetectCore(DetectAgent agent)
        {
            // Runs on a thread-pool thread. Only the highlight step is queued back to Revit's API
            // context, and only when highlighting is on.
            agent.AssertNotNull(nameof(agent));

            agent.Detect();

            if (!AvfDetectHighlighting)
                return;

            ExternalEventHelper.Invoke(app =>
            {
                ShowDetectAvfHighlight(agent.Doc);
            });
        }

        #region 查找构件
        [SuppressMessage("ReSharper", "UnusedMethodReturnValue.Local")]
        private bool CanDetect()
        {
            // Detection is blocked while a pick is running and while auto detection has disabled
            // the Detect button.
            return DetectEnabled && !PickingTracker.IsPicking;
        }

        #endregion

        #region 检查结果高亮

        /// <summary>
        /// 显示检查结果高亮。
        /// </summary>
        /// <param name="doc"></param>
        private void ShowDetectAvfHighlight(Document doc)
        {
            // Highlights the result currently displayed in the result pane, not necessarily the
            // agent's result, and does nothing when that result has no records.
            doc.AssertNotNull(nameof(doc));

            if (!DocInfoManager.TryGetGuid(doc, out Guid uniqueId))
                throw new DocumentHasNoGuidException("文档没有 Guid。");

            AvfDetectCache cache = AvfCacheManager.GetAvfDetectCache(uniqueId);

            IResult result = Singleton<ViewModelLocator>.Instance.Result.DisplayResult.Result;
            if (result == null || result.Count <= 0)
            {
                return;
            }

            Workspace.MainDispatcher.Invoke(() =>
            {
                // Drawing is dispatched to the main UI dispatcher using the document's detect
                // cache.
                LocateUtils.AvfDetectHighlight(result.Records, cache);
            });

            Workspace.UiDoc?.UpdateAllOpenViews();
        }

        /// <summary>
        /// 删除文档中所有检查结果高亮。
        /// </summary>
        /// <param name="doc"></param>
        private void RemoveAllDetectAvfHighlight(Document doc)
        {
            // Removes every detect highlight but keeps the cache and its view, so highlighting can
            // be redrawn into the same view afterwards.
            doc.AssertNotNull(nameof(doc));

            if (!DocInfoManager.TryGetGuid(doc, out Guid uniqueId))
                throw new DocumentHasNoGuidException("文档没有 Guid。");

            AvfDetectCache cache = AvfCacheManager.GetAvfDetectCache(uniqueId);
            if (cache == null)
                return;

            cache.RemoveAllHighlight();

            UIDocument uiDoc = doc.GetUiDocument();
            if (uiDoc != null)
            {
                // The view refresh is queued on the API context and happens only when the document
                // has an open UIDocument.
                ExternalEventHelper.Invoke(app =>
                {
                    uiDoc.UpdateAllOpenViews();
                });
            }
        }
        #endregion 检查结果高亮

        #region 结果高亮
        public bool AvfDetectHighlighting
        {
            get => _avfDetectHighlighting;
            set
            {
                // Set also ignores unchanged values. The explicit check just returns before
                // calling it.
                if (_avfDetectHighlighting == value)
                    return;

                Set(ref _avfDetectHighlighting, value);
            }
        }

        public string AvfHighlightViewName
        {
            get => _avfHighlightViewName;
            set
            {
                // Worked case: null, an empty string or spaces gives the default label and clears
                // the tooltip, while a view name such as Level 1 becomes both the label and the
                // tooltip.
                if (value.IsNullOrWhiteSpace())
                {
                    _avfHighlightViewName = _defaultViewName;
                    AvfHighlightViewNameToolTip = null;
                }
                else
                    _avfHighlightViewName = AvfHighlightViewNameToolTip = value;
                // The notification is raised in every case, because the raw field is assigned
                // rather than set through Set.
                RaisePropertyChanged(nameof(AvfHighlightViewName));
            }
        }

        private string _avfHighlightViewNameToolTip;
        public string AvfHighlightViewNameToolTip
        {
            get => _avfHighlightViewNameToolTip;
            set => Set(nameof(AvfHighlightViewNameToolTip), ref _avfHighlightViewNameToolTip, value);
        }

        private readonly RelayCommand _avfDetectHighlightingClickCmd;
        public RelayCommand AvfDetectHighlightingClickCmd => _avfDetectHighlightingClickCmd;

        /// <summary>
        /// Branches on the current toggle value. On means the active view becomes the highlight
        /// view, and the displayed result is drawn into it. Off means the document's highlights and
        /// cache are cleared.
        /// </summary>
        private void AvfDetectHighlightingClick()
        {
            if (AvfDetectHighlighting)
            {
                Document doc = Workspace.Doc;
                View view = doc.ActiveView;
                AvfHighlightViewName = view.Name;

                if (!DocInfoManager.TryGetGuid(doc, out Guid uniqueId))
                    throw new DocumentHasNoGuidException("文档没有 Guid。");

                AvfDetectCache cache = AvfCacheManager.GetAvfDetectCache(uniqueId);
                // The detect cache is created here on demand. Auto detection's incremental
                // highlighting depends on this cache existing.
                if (cache == null)
                {
                    cache = AvfCacheManager.CreateAvfDetectCache(uniqueId);
                }
                cache.View = view;

                IResult result = Singleton<ViewModelLocator>.Instance.Result.DisplayResult.Result;

                // 更新结果高亮
                if (result != null)
                {
                    // When the displayed result belongs to another document, the method returns
                    // before drawing and also skips the final view refresh.
                    var resultDoc = result.GetDocument();
                    // 结果不属于当前文档时不显示高亮
                    if (!resultDoc.IsSame(Workspace.Doc))
                        return;
                    ExternalEventHelper.Invoke(app =>
                    {
                        LocateUtils.AvfDetectHighlight(result.Records, cache);
                    });
                }
            }
            else
            {
                // 关闭结果高亮
                ExternalEventHelper.Invoke(app =>
                {
                    // Clearing also resets the toggle and the view name through
                    // ClearDetectAvfHighlight.
                    ClearDetectAvfHighlight(Workspace.Doc);
                });
            }

            // 刷新所有打开的视图
            ExternalEventHelper.Invoke(app =>
            {
                Workspace.UiDoc?.UpdateAllOpenViews();
            });
        }

        /// <summary>
        /// 切换当前文档，清除结果高亮
        /// </summary>
        private void ClearDetectAvfHighlight(Document doc)
        {
            // Called when the document switches and when highlighting is switched off. It removes
            // the highlights, drops the document's cache and resets the toggle and the label.
            doc.AssertNotNull(nameof(doc));

            if (!DocInfoManager.TryGetGuid(doc, out Guid uniqueId))
                throw new DocumentHasNoGuidException("文档没有 Guid。");

            AvfDetectCache cache = AvfCacheManager.GetAvfDetectCache(uniqueId);
            if (cache != null)
            {
                cache.RemoveAllHighlight();
                cache.View = null;
                // The cache is removed after its highlights and view reference have been cleared.
                bool result = AvfCacheManager.RemoveAvfDetectCache(uniqueId);
            }

            // Both reset even when there was no cache, so the pane never shows highlighting as on
            // for a document without one.
            AvfDetectHighlighting = false;
            AvfHighlightViewName = null;
        }

        /// <summary>
        /// 删除指定记录的检查结果高亮。
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="uniqueIds"></param>
        internal void RemoveDetectAvfHighlight(Document doc, ICollection<Guid> uniqueIds)
        {
            // Removes highlights for the given record ids only. It does not refresh the views,
            // which is left to the caller.
            doc.AssertNotNull(nameof(doc));

            if (!DocInfoManager.TryGetGuid(doc, out Guid uniqueId))
                throw new DocumentHasNoGuidException("文档没有 Guid。");

            AvfDetectCache cache = AvfCacheManager.GetAvfDetectCache(uniqueId);
            if (cache == null)
                return;

            // A missing cache means nothing is highlighted in this document, so there is nothing
            // to remove.
            cache.RemoveHighlight(uniqueIds);
        }

        /// <summary>
        /// 关闭一个文档又重新打开它时，激活视图中检查结果高亮。
        /// </summary>
        /// <remarks>关闭项目和打开新项目共用相同流程：关闭文档->打开新文档->切换当前文档(激活文档或窗口)</remarks>
        /// <param name="doc"></param>
        private void SwitchDetectAvfHighlight(Document doc)
        {
            // Restores the toggle from the cache when a document becomes active again: with a
            // cache, highlighting shows as on with the cached view's name; without one, it shows
            // as off. A document without a Guid leaves the current state unchanged.
            doc.AssertNotNull(nameof(doc));

            if (!DocInfoManager.TryGetGuid(doc, out Guid uniqueId))
                return;

            AvfDetectCache cache = AvfCacheManager.GetAvfDetectCache(uniqueId);
            if (cache == null)
            {
                AvfDetectHighlighting = false;
                AvfHighlightViewName = null;
                return;
            }

            AvfDetectHighlighting = true;
            AvfHighlightViewName = cache.View.Name;
        }
        #endregion 结果高亮
    }
}
