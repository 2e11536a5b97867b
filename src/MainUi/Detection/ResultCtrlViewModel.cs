/*
 * Backs the results panel for a Revit detection result. It holds the shown result and filters its
 * items by host visibility, free text and two group filters. It runs locate, select, isolate,
 * remove, create-opening and report-export commands against the model. Commands read the selected
 * item from CurrentRecord and pass Revit work to ExternalEventHelper, often as a chain of queued
 * callbacks where a later step relies on a view that an earlier step activated. LocateAssist and
 * ExportAssist carry views and the document between those callbacks. DetectViewModel supplies the
 * shared sectioning, isolating and AVF highlighting switches that every locate and capture path
 * reads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using Detection;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using MvvmDialogs;
using RevitCommon;

namespace MainUi.Detection
{
    public class ResultCtrlViewModel : ViewModelBase
    {
        private readonly IDialogService _dialogService;

        /// <summary>
        /// Keeps the 3D view used for sectioned locating between calls, so a later Locate reuses it
        /// while it stays a valid Revit object.
        /// </summary>
        private readonly LocateAssist _locateAssist = new LocateAssist();
        /// <summary>
        /// Carries the document and the capture views from one queued export step to the next;
        /// ExportAsync clears it at the start of each run.
        /// </summary>
        private readonly ExportAssist _exportAssist = new ExportAssist();

        public ResultCtrlViewModel()
        : base()
        {
            // The dialog service and DetectViewModel both come from the ViewModelLocator
            // singleton, so this view model shares their state with the rest of the UI.
            _dialogService = Singleton<ViewModel.ViewModelLocator>.Instance.DialogService;

            // LocateCmd, SelectCmd and IsolateCmd take a bool: true acts on the whole result
            // record with all its elements, false on the single selected item.
            LocateCmd
            = new RelayCommand<bool>(Locate, CanLocate);
            SelectCmd
            = new RelayCommand<bool>(Select, CanSelect);
            IsolateCmd
            = new RelayCommand<bool>(Isolate, CanIsolate);
            ClearResultCmd
            = new RelayCommand(ClearResult);
            RemoveRecordCmd
            = new RelayCommand(RemoveRecord, CanRemoveRecord);
            ResultFilterCmd
            = new RelayCommand(
                () =>{
                    // The filtering is done by whatever is registered for the ResultFilterCmd
                    // token; this command only broadcasts the request with an empty payload.
                    Messenger.Default.Send(string.Empty, "ResultFilterCmd");
                }, CanResultFilter);
            CreateOpeningCmd
            = new RelayCommand(CreateOpening, IsOpeningResultItem);
            AllAvfHighlightCmd
            = new RelayCommand(AllAvfHighlight);
        }
        /// <summary>
        /// Resolved from the locator on every access, so it reflects the locator's current Detect
        /// instance rather than a copy taken at construction.
        /// </summary>
        public DetectViewModel DetectViewModel
            => Singleton<ViewModel.ViewModelLocator>.Instance.Detect;
        private bool _hideHost;
        /// <summary>
        /// When true, Filter hides items whose ItemType is Host.
        /// </summary>
        public bool HideHost {
            get => _hideHost;
            set => Set(nameof(HideHost), ref _hideHost, value);
        }

        /// <summary>
        /// Owns the shown result and its records; SetResult, ClearRecords and RemoveRecords in this
        /// class all delegate to it.
        /// </summary>
        private readonly IDisplayResult _displayResult = new DisplayResult();
        public IDisplayResult DisplayResult => _displayResult;

        private string _ruleName = null;
        public string RuleName
        {
            get => _ruleName;
            set => Set(nameof(RuleName), ref _ruleName, value);
        }

        private string _docName = null;
        public string DocName
        {
            get => _docName;
            set => Set(nameof(DocName), ref _docName, value);
        }

        /// <summary>
        /// Held as dynamic and converted implicitly to IResultItem by most commands, so a value of
        /// another type fails at run time in those conversions; IsOpeningResultItem uses as instead
        /// and just gets null.
        /// </summary>
        private dynamic _currentRecord;
        public dynamic CurrentRecord {
            get => _currentRecord;
            set => Set(nameof(CurrentRecord), ref _currentRecord, value);
        }

        private int? _filterCount = null;
        public int? FilterCount {
            get => _filterCount;
            set => Set(nameof(FilterCount), ref _filterCount, value);
        }

        /// <summary>
        /// Starts as -1 cast to DetectType. The setter sends DetectRuleChanged on every assignment,
        /// even when Set finds the value unchanged and raises no PropertyChanged.
        /// </summary>
        private DetectType _uiDeteceType = (DetectType)(-1);
        private DetectType ResultUiType {
            get => _uiDeteceType;
            set{
                Set(nameof(ResultUiType), ref _uiDeteceType, value);
                Messenger.Default.Send(_uiDeteceType, "DetectRuleChanged");
            }
        }

        /// <summary>
        /// Clears every header-level filter input before a new result is shown, so criteria entered
        /// for one result do not carry over to the next.
        /// </summary>
        private void ResetHeader()
        {
            FilterString = null;
            HideHost = false;

            // -- SupportMultiCondition
            NormalFilter = null;
            // LevelFilter and NormalFilter have plain setters, so clearing them here raises no
            // PropertyChanged.
            LevelFilter = null;
            RuleName = null;
            DocName = null;
            // -- SupportMultiCondition
        }

        /// <summary>
        /// Resets the header, records the new detect type, asks listeners to reset the filter and
        /// hands the result to DisplayResult. With a null result the previous ResultUiType is kept
        /// and no DetectRuleChanged goes out, but DisplayResult still receives the null.
        /// </summary>
        public void SetResult(IResult result)
        {
            ResetHeader();

            if(result != null)
                ResultUiType = result.DetectType;

            // 此时结果过滤未显示
            // 但是要置空
            // 避免其他文档结果过来，过滤无法匹配而显示空
            Messenger.Default.Send(string.Empty, "ResetFilter");

            // 实际控制结果的显示的
            this.DisplayResult.SetResult(result);
        }

        private bool _filterEnabled = true;
        public bool FilterEnabled {
            get => _filterEnabled;
            set => Set(nameof(FilterEnabled), ref _filterEnabled, value);
        }

        private bool _hideHostEnabled = true;
        public bool HideHostEnabled {
            get => _hideHostEnabled;
            set => Set(nameof(HideHostEnabled), ref _hideHostEnabled, value);
        }
        private string _filterString = null;
        public string FilterString {
            get => _filterString;
            set => Set(() => FilterString, ref _filterString, value);
        }

        //-- SupportMultiCondition
        private ResultGroupFilter _levelFilter;
        /// <summary>
        /// Group filter applied in Filter after the text and host checks; its ResultMatchType
        /// decides whether one or both elements of a record must pass. Its setter does not notify
        /// bindings.
        /// </summary>
        public ResultGroupFilter LevelFilter {
            get => _levelFilter;
            set => _levelFilter = value;
        }

        private ResultGroupFilter _normalFilter;
        public ResultGroupFilter NormalFilter {
            get => _normalFilter;
            set => _normalFilter = value;
        }

        //-- SupportMultiCondition

        public RelayCommand ResultFilterCmd { get; }

        /// <summary>
        /// ResultFilterCmd stays disabled until DisplayResult holds a result.
        /// </summary>
        private bool CanResultFilter()
        {
            return DisplayResult.Result != null;
        }

        /// <summary>
        /// Returns false only for a non-null item of ItemType Host while HideHost is on; null items
        /// and every other item type stay visible.
        /// </summary>
        private bool IsHoseVisible(IResultItem resultItem)
        {
            if(resultItem is null) return true;
            if(resultItem.ItemType != ItemType.Host) return true;

            return !HideHost;
        }
        /// <summary>
        /// Blank or whitespace search text matches every element. Otherwise the text is tested
        /// against name, category, family, symbol and level name in that order, and the first
        /// non-null field that contains it returns true; null fields are skipped.
        /// </summary>
        private static bool Match(ElemWrap elemWrap, string value)
        {
            elemWrap.AssertNotNull("elemWrap");

            if(string.IsNullOrWhiteSpace(value)) return true;

            if(elemWrap.Name != null && elemWrap.Name.Contains(value, true))
                return true;
            if(elemWrap.CategoryName != null && elemWrap.CategoryName.Contains(value, true))
                return true;
            if(elemWrap.FamilyName != null && elemWrap.FamilyName.Contains(value, true))
                return true;
            if(elemWrap.SymbolName != null && elemWrap.SymbolName.Contains(value, true))
                return true;
            if(elemWrap.LevelName != null && elemWrap.LevelName.Contains(value, true))
                return true;

            return false;
        }
        /// <summary>
        /// Takes object so it fits a Predicate&lt;object&gt;-style filter; anything that is not an
        /// IResultItem becomes null and is therefore kept.
        /// </summary>
        public bool Filter(object obj) => Filter(obj as IResultItem);
        /// <summary>
        /// Keeps an item only when it passes each active test in turn: host visibility, free text,
        /// level group filter and normal group filter. Null items and items without a record are
        /// always kept.
        /// </summary>
        private bool Filter(IResultItem resultItem)
        {
            if(resultItem is null) return true;

            var record = resultItem.Record;
            if(record is null) return true;

            // -- 隐藏主体构件显示
            if(!IsHoseVisible(resultItem))
                return false;

            // Free text drops the record only when neither element wrap nor the record name
            // matches. Example: text "duct" with ElemWrap1 named "duct run" keeps the record even
            // if ElemWrap2 and the record name do not match.
            if(
                !string.IsNullOrWhiteSpace(FilterString)
                && !Match(record.ElemWrap1, FilterString)
                && !Match(record.ElemWrap2, FilterString)
                && !record.Name.Contains(FilterString, true)
            )
                return false;

            // All needs both ElemWrap1 and ElemWrap2 to pass LevelFilter.Filter; Any needs at
            // least one. Example: if only ElemWrap1 passes, All drops the record and Any keeps it.
            // Any other match type throws NotSupportedException.
            if(LevelFilter != null){
                switch(LevelFilter.ResultMatchType){
                    case ResultMatchType.All:
                        if(!LevelFilter.Filter(record.ElemWrap1)
                            || !LevelFilter.Filter(record.ElemWrap2))
                            return false;
                    break;
                    case ResultMatchType.Any:
                        if(!LevelFilter.Filter(record.ElemWrap1)
                            && !LevelFilter.Filter(record.ElemWrap2))
                            return false;
                    break;
                    default:
                    throw new NotSupportedException(
                        $"不支持的结果过滤类别 {LevelFilter.ResultMatchType}。");
                }
            }

            // Same All/Any rule as the level filter, applied afterwards, so a record must satisfy
            // both group filters when both are set.
            if(NormalFilter != null){
                switch(NormalFilter.ResultMatchType){
                    case ResultMatchType.All:
                        if(!NormalFilter.Filter(record.ElemWrap1)
                            || !NormalFilter.Filter(record.ElemWrap2))
                            return false;
                    break;
                    case ResultMatchType.Any:
                        if(!NormalFilter.Filter(record.ElemWrap1)
                            && !NormalFilter.Filter(record.ElemWrap2))
                            return false;
                    break;
                    default:
                    throw new NotSupportedException(
                        $"不支持的结果过滤类别 {NormalFilter.ResultMatchType}。");
                }
            }

            return true;
        }
        public RelayCommand<bool> LocateCmd { get; }
        /// <summary>
        /// Before any Revit work, checks that the record (isResult true) or the single item (false)
        /// still exists in the model. The sectioning setting then picks between the two locate
        /// paths. Exceptions raised while queuing are shown in a message box.
        /// </summary>
        public void Locate(bool isResult)
        {
            IResultItem resultItem = CurrentRecord;
            if(resultItem is null) return;
            if(isResult){
                if(!resultItem.Record.IsValid){
                    MessageBox.Show("反查结果中的一个或多个构件被删除，无法定位。");
                    return;
                }
            } else{
                if(!resultItem.IsValid){
                    MessageBox.Show("当前构件被删除，无法定位。");
                    return;
                }
            }

            try{
                if(this.DetectViewModel.Sectioning){
                    LocateWithSectioning(isResult);
                    return;
                }

                LocateForNormal(isResult);
            } catch(Exception ex){
                RevitCommon.Util.ShowMessageBox(ex.Message);
            }
        }

        // 剖切显示
        private void LocateWithSectioning(bool isResult)
        {
            // Runs inside one queued callback: find or build the 3D view used for sectioning,
            // activate it, then queue JumpWithSectioning as a second callback.
            IResultItem resultItem = CurrentRecord;
            if(resultItem is null) return;
            ExternalEventHelper.Invoke(uiApp =>{
                var cmdAid = new CmdAid(uiApp);
                Autodesk.Revit.DB.View3D defaultView = _locateAssist.SectioningView3d;
                try{
                    // The cached SectioningView3d is reused only while it is non-null and still
                    // valid. Otherwise a visible default 3D view is looked up, seeded with
                    // CandidateView3d or, failing that, the detection view when that is a View3D.
                    if(defaultView is null || !defaultView.IsValidObject){
                        defaultView = ResultRecordUtils.GetVisibleDefaultView3d(resultItem.Record,
                            _locateAssist.CandidateView3d
                            ?? resultItem.Record.Result.DetectInfo.GetDetectView() as Autodesk.Revit.DB.View3D);
                        // With no usable view, a new isometric view of the document's default 3D
                        // view type is created. CreateIsometric changes the model, so it must run
                        // inside a started Transaction. A null type id ends the locate without a
                        // message.
                        if(defaultView is null){
                            var viewTypeId = cmdAid.Doc.GetDefaultElementTypeId(ElementTypeGroup.ViewType3D);
                            if(viewTypeId == null) return;
                            using(var tr = new Transaction(cmdAid.Doc,
                                "创建三维视图")){
                                tr.Start();
                                defaultView = View3D.CreateIsometric(cmdAid.Doc, viewTypeId);
                                tr.Commit();
                            }
                        }
                        // The view is cached even when it was just created, so the next sectioned
                        // locate goes straight to activation.
                        _locateAssist.SectioningView3d = defaultView;

                        if(defaultView is null) return;
                    }

                    // IsOpened is read before SetActive so it reports the state before activation.
                    // An already open view gets the jump queued at once; otherwise the jump waits
                    // _delay.
                    bool opened = defaultView.IsOpened();
                    bool actived = defaultView.SetActive(); // 首先设置视图激活

                    // 只有打开视图才会触发 Idling 事件
                    if(opened)
                        ExternalEventHelper.Invoke(
                            app => JumpWithSectioning(resultItem, isResult, defaultView));
                    else
                        ExternalEventHelper.InvokeDelay(_delay,
                            app => JumpWithSectioning(resultItem, isResult, defaultView));
                } catch(Exception ex){
                    Common.Logger.Error(ex.Message);
                    UiCommon.UiUtil.ShowMessageBox(ex.Message);
                }
            });
        }

        /// <summary>
        /// Applies the sectioned presentation in a fixed order: select the elements, optionally
        /// paint the AVF highlight, section around them, isolate or cancel an existing temporary
        /// isolation, then zoom to their box. At every step isResult chooses between the whole
        /// record and the single item.
        /// </summary>
        private void JumpWithSectioning(IResultItem resultItem, bool isResult, Autodesk.Revit.DB.View3D view3d)
        {
            Autodesk.Revit.DB.View view = view3d;
            if(isResult)
                LocateUtils.SelectHostElems(resultItem.Record, view);
            else
                LocateUtils.SelectHostElems(resultItem, view);

            if(DetectViewModel.AvfHighlighting){
                if(isResult)
                    HightLightElementAvfFaceShell(resultItem.Record, view3d);
                else
                    HightLightElementAvfFaceShell(resultItem, view3d);
            }

            if(isResult)
                LocateUtils.ShowSectioning(resultItem.Record, view3d);
            else
                LocateUtils.ShowSectioning(resultItem, view3d);

            if(DetectViewModel.Isolating){
                if(isResult)
                    LocateUtils.ShowIsolating(resultItem.Record, view);
                else
                    LocateUtils.ShowIsolating(resultItem, view);
            } else if(view.IsTemporaryHideIsolateActive())
                view3d.CancelIsolate();

            Autodesk.Revit.DB.Outline box = isResult
                ? LocateUtils.GetZoomBox(resultItem.Record, view)
                : LocateUtils.GetZoomBox(resultItem, view);
            LocateUtils.ShowZoomFit(box, view3d);
        }

        /// <summary>
        /// Same two-stage pattern as the sectioned path, but the view comes from LocateActiveView,
        /// which prefers the document's current view when it already shows the elements.
        /// </summary>
        public void LocateForNormal(bool isResult) {
            IResultItem resultItem = CurrentRecord;
            if(resultItem is null) return;
            ExternalEventHelper.Invoke(uiApp =>{
                try{
                    var activeView = LocateActiveView(resultItem);
                    if(activeView is null) return;
                    bool opened = activeView.IsOpened();
                    bool actived = activeView.SetActive(); // 首先设置视图激活

                    // 只有打开视图才会触发 Idling 事件
                    if(opened)
                        ExternalEventHelper.Invoke(
                            app => JumpForNormal(resultItem, isResult, activeView));
                    else
                        ExternalEventHelper.InvokeDelay(_delay,
                            app => JumpForNormal(resultItem, isResult, activeView));
                } catch(Exception ex){
                    Common.Logger.Error(ex.Message);
                    UiCommon.UiUtil.ShowMessageBox(ex.Message);
                }
            });
        }

        /// <summary>
        /// Isolates first, then selects, highlights and zooms. Unlike the sectioned jump, it leaves
        /// an existing temporary isolation in place when isolating is off.
        /// </summary>
        private void JumpForNormal(IResultItem resultItem, bool isResult, Autodesk.Revit.DB.View view)
        {
            if(DetectViewModel.Isolating){
                if(isResult)
                    LocateUtils.ShowIsolating(resultItem.Record, view);
                else
                    LocateUtils.ShowIsolating(resultItem, view);
            }

            if(isResult)
                LocateUtils.SelectHostElems(resultItem.Record, view);
            else
                LocateUtils.SelectHostElems(resultItem, view);

            if(DetectViewModel.AvfHighlighting){
                if(isResult)
                    HightLightElementAvfFaceShell(resultItem.Record, view);
                else
                    HightLightElementAvfFaceShell(resultItem, view);
            }

            Autodesk.Revit.DB.Outline box = isResult
                ? LocateUtils.GetZoomBox(resultItem.Record, view)
                : LocateUtils.GetZoomBox(resultItem, view);
            LocateUtils.ShowZoomFit(box, view);
        }

        /// <summary>
        /// Locating the whole record is enabled whenever something is selected. For a single item
        /// it is disabled only when the item is the opening of an OpeningResultRecord whose
        /// OpeningElemWrap is not valid.
        /// </summary>
        public bool CanLocate(bool isResult) {
            IResultItem resultItem = CurrentRecord;
            if(resultItem is null) return false;
            if(isResult) return true;
            if(resultItem.Record is OpeningResultRecord openingResultRecord
                && resultItem.ItemType == ItemType.Opening
                && !openingResultRecord.OpeningElemWrap.IsValid)
                return false;
            return true;
        }

        public RelayCommand<bool> SelectCmd { get; }
        /// <summary>
        /// Validates like Locate. Then, inside a queued callback, it activates a view that shows
        /// the elements and selects either the record's elements or the single item. No zoom,
        /// isolation or highlighting is applied.
        /// </summary>
        public void Select(bool isResult)
        {
            IResultItem resultItem = CurrentRecord;
            if(resultItem is null) return;

            if(isResult){
                if(!resultItem.Record.IsValid){
                    MessageBox.Show("当前结果中的一个或多个构件被删除，无法选中。");
                    return;
                }
            } else{
                if(!resultItem.IsValid){
                    MessageBox.Show("当前构件被删除，无法选中。");
                    return;
                }
            }

            ExternalEventHelper.Invoke(uiApp =>{
                try{
                    var activeView = LocateActiveView(resultItem);
                    if(activeView is null) return;

                    activeView.SetActive();

                    if(isResult)
                        LocateUtils.SelectHostElems(resultItem.Record, activeView);
                    else
                        LocateUtils.SelectHostElems(resultItem, activeView);
                } catch(Exception ex){
                    Common.Logger.Error(ex.Message);
                    UiCommon.UiUtil.ShowMessageBox(ex.Message);
                }
            });
        }

        /// <summary>
        /// Like CanLocate, but items from a linked model cannot be selected on their own; the whole
        /// record stays selectable.
        /// </summary>
        public bool CanSelect(bool isResult)
        {
            IResultItem resultItem = CurrentRecord;
            if(resultItem is null) return false;
            if(isResult) return true;
            if(resultItem.IsLinked) return false;
            if(resultItem.Record is OpeningResultRecord openingResultRecord
                && resultItem.ItemType == ItemType.Opening
                && !openingResultRecord.OpeningElemWrap.IsValid)
                return false;
            return true;
        }

        public RelayCommand<bool> IsolateCmd { get; }
        /// <summary>
        /// Isolates the record or item in the view chosen by LocateActiveView. Unlike Locate and
        /// Select, it does not check IsValid first and does not activate that view.
        /// </summary>
        public void Isolate(bool isResult)
        {
            IResultItem resultItem = CurrentRecord;
            if(resultItem is null) return;

            ExternalEventHelper.Invoke(uiApp =>{
                var activeView = LocateActiveView(resultItem);
                if(activeView is null) return;

                if(isResult)
                    LocateUtils.ShowIsolating(resultItem.Record, activeView);
                else
                    LocateUtils.ShowIsolating(resultItem, activeView);
            });
        }

        /// <summary>
        /// Enabled whenever an item is selected; the bool parameter is ignored.
        /// </summary>
        private bool CanIsolate(bool isResult)
        {
            return CurrentRecord != null;
        }

        public RelayCommand ClearResultCmd { get; }
        /// <summary>
        /// Removes the AVF highlights belonging to every record of the shown result, queues a
        /// redraw of all open views, then empties the record list. Does nothing when no result is
        /// shown.
        /// </summary>
        private void ClearResult()
        {
            if(DisplayResult.Result is null) return;
            var doc = DisplayResult.Result.GetDocument();
            // 在这里需要获取所有记录ID，DisplayResult.Result.Records 里面的记录已经不存在了，直接清除里面的记录会报错
            var recordGuids = DisplayResult.Result.Records.Select(r => r.UniqueId).ToList();
            DetectViewModel.RemoveAllLocateAvfHighlight(doc, recordGuids);
            DetectViewModel.RemoveDetectAvfHighlight(doc, recordGuids);
            ExternalEventHelper.Invoke(uiApp => {
                Workspace.UiDoc?.UpdateAllOpenViews();
            });
            DisplayResult.ClearRecords();
        }
        public RelayCommand RemoveRecordCmd { get; }
        /// <summary>
        /// Same sequence as ClearResult, limited to the selected item's record. The document passed
        /// on is null when the record has no result.
        /// </summary>
        private void RemoveRecord()
        {
            IResultItem item = CurrentRecord;
            if(item is null) return;
            IResultRecord record = item.Record;
            Autodesk.Revit.DB.Document doc = record.Result?.GetDocument();
            DetectViewModel.RemoveAllLocateAvfHighlight(doc, new List<Guid>() { record.UniqueId });
            DetectViewModel.RemoveDetectAvfHighlight(doc, new List<Guid>() { record.UniqueId });
            ExternalEventHelper.Invoke(uiApp => {
                Workspace.UiDoc?.UpdateAllOpenViews();
            });
            DisplayResult.RemoveRecords(record);
        }

        private bool CanRemoveRecord()
        {
            return CurrentRecord != null;
        }

        public RelayCommand CreateOpeningCmd { get; }
        /// <summary>
        /// Creates the opening for the selected opening record unless one already exists. A record
        /// flagged IsOpeningExists is checked against the model by OpeningId, and creation goes
        /// ahead if that element is gone. Otherwise the document's opening cache is searched by the
        /// record's two element wraps.
        /// </summary>
        private void CreateOpening()
        {
            IResultItem resultItem = CurrentRecord;
            if(!(resultItem?.Record is OpeningResultRecord openingResultRecord)) return;

            if(openingResultRecord.IsOpeningExists){
                // 套管/洞口可能被删除
                if(ElementIdUtils.IsValid(openingResultRecord.OpeningId)){
                    var opening = openingResultRecord.GetDocument().GetElement(openingResultRecord.OpeningId);
                    if(opening != null){
                        UiCommon.UiUtil.ShowMessageBox("套管/洞口已经存在。", "提示",
                            MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                }
            } else{
                var doc = resultItem.Record.Result?.GetDocument();
                // The opening cache is looked up by document guid, so a document without one
                // throws DocumentHasNoGuidException.
                if(!DocInfoManager.TryGetGuid(doc, out var guid))
                    throw new DocumentHasNoGuidException(doc);
                var openingCache = OpeningManager.GetCache(guid);
                var opening = openingCache.FindByHostAndPipe(
                    openingResultRecord.ElemWrap1, openingResultRecord.ElemWrap2);
                if(opening != null){
                    UiCommon.UiUtil.ShowMessageBox("套管/洞口已经存在。", "管综易",
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
            }
            // The handler receives the detection rule cast with as to OpeningRule, which yields
            // null if the rule is of another type.
            var handler = new CreateOpeningHandler((openingResultRecord.Result.DetectInfo.GetRule() as OpeningRule));
            handler.AddRecord(openingResultRecord);

            // Subscribing before Invoke lets Singleton_Ended update the item once the queued
            // creation finishes; the handler removes itself after one call.
            Singleton<ExternalEventHelper>.Instance.Ended += Singleton_Ended;
            ExternalEventHelper.Invoke(handler.CreateOpening);
        }

        /// <summary>
        /// Enables CreateOpeningCmd only for items of ItemType Opening. as returns null for
        /// anything that is not an IResultItem, so the dynamic CurrentRecord cannot throw here.
        /// </summary>
        private bool IsOpeningResultItem()
        {
            IResultItem resultItem = CurrentRecord as IResultItem;
            if(   resultItem != null
                && resultItem.ItemType == ItemType.Opening)
                return true;
            return false;
        }

        /// <summary>
        /// Points the current item at the record's OpeningElemWrap and refreshes its bindings when
        /// that wrap is valid. CurrentRecord is read when the event fires, so the item updated is
        /// whichever one is selected at that moment.
        /// </summary>
        private void Singleton_Ended(object sender, ExternalEventArg e)
        {
            IResultItem resultItem = CurrentRecord;
            if(!(resultItem?.Record is OpeningResultRecord openingResultRecord)) return;
            resultItem.ElemWrap = openingResultRecord.OpeningElemWrap;
            if(resultItem.ElemWrap != null
                && resultItem.ElemWrap.IsValid)
                resultItem.RaisePropertyChanged();
            Singleton<ExternalEventHelper>.Instance.Ended -= Singleton_Ended;
        }

        public RelayCommand AllAvfHighlightCmd { get; }
        private void AllAvfHighlight()
        {
        }
        /// <summary>
        /// Keeps the document's active view when it shows all still-valid element wraps of the
        /// record. Otherwise it asks ResultRecordUtils for a view where the record is visible,
        /// passing the isolating setting. Returns null when none of the record's elements is valid.
        /// The check uses the whole record even for single-item commands.
        /// </summary>
        private Autodesk.Revit.DB.View LocateActiveView(IResultItem resultItem)
        {
            resultItem.AssertNotNull("resultItem");

            var doc = resultItem.Record.Result?.GetDocument();
            var activeView = doc.ActiveView;
            var elemWraps = resultItem.Record.GetElemWraps()
                .Where(it=>it.IsValid).ToList();
            if(elemWraps.IsEmpty()) return null;
            if(activeView is null
                || !LocateUtils.IsAllVisible(activeView, false, elemWraps))
                activeView = ResultRecordUtils.GetVisibleView(resultItem.Record, DetectViewModel.Isolating);
            return activeView;
        }
        /// <summary>
        /// Record variant: visibility is tested with IsVisibleInView on the whole record instead of
        /// per element wrap, and there is no early null return for invalid elements.
        /// </summary>
        private Autodesk.Revit.DB.View LocateActiveView(IResultRecord resultRecord)
        {
            resultRecord.AssertNotNull("resultRecord");

            var doc = resultRecord.Result?.GetDocument();
            var activeView = doc.ActiveView;
            if(activeView is null
                ||!ResultRecordUtils.IsVisibleInView(resultRecord, activeView)){
                
                activeView = ResultRecordUtils.GetVisibleView(resultRecord, DetectViewModel.Isolating);
                
            }
            return activeView;
        }

        /// <summary>
        /// 3D-only variant: the active view counts only if it is a View3D showing all valid
        /// elements. Replacements come from the default 3D view when sectioning, else from any
        /// visible 3D view. With needCreate, a new isometric view is made in its own transaction
        /// when none is found.
        /// </summary>
        private Autodesk.Revit.DB.View3D LocateActiveView3d(IResultItem resultItem, bool needCreate = false)
        {
            resultItem.AssertNotNull("resultItem");

            var doc = resultItem.Record.Result?.GetDocument();
            var activeView = doc.ActiveView as Autodesk.Revit.DB.View3D;
            var elemWraps = resultItem.Record.GetElemWraps()
                .Where(it => it.IsValid).ToList();
            
            if(elemWraps.IsEmpty()) return null;

            if(activeView is null
                || !LocateUtils.IsAllVisible(activeView, false, elemWraps))
            {
                if (DetectViewModel.Sectioning)
                {
                    activeView = ResultRecordUtils.GetVisibleDefaultView3d(resultItem.Record, null);
                }
                else
                {
                    activeView = ResultRecordUtils.GetVisibleView3d(resultItem.Record, DetectViewModel.Isolating, DetectViewModel.Sectioning, null);
                }
                if(needCreate && activeView is null)
                {
                    var viewTypeId = doc.GetDefaultElementTypeId(ElementTypeGroup.ViewType3D);
                    if (viewTypeId == null) return null;
                    using(var tr = new Transaction(doc,
                        "创建三维视图"))
                    {
                        tr.Start();
                        activeView = View3D.CreateIsometric(doc, viewTypeId);
                        tr.Commit();
                    }
                }
            }

            return activeView;
        }

        /// <summary>
        /// Record variant for 3D. When sectioning is on, it also rejects an active 3D view that is
        /// not the default one, and creation goes through ViewUtils.CreateView3d.
        /// </summary>
        private Autodesk.Revit.DB.View3D LocateActiveView3d(IResultRecord resultRecord, bool needCreate = false)
        {
            resultRecord.AssertNotNull("resultRecord");

            var doc = resultRecord.Result?.GetDocument();
            var activeView = doc.ActiveView as Autodesk.Revit.DB.View3D;
            if(activeView is null
                || !ResultRecordUtils.IsVisibleInView(resultRecord, activeView)
                || DetectViewModel.Sectioning && !activeView.IsDefaultView3d())
            {
                if (DetectViewModel.Sectioning)
                {
                    activeView = ResultRecordUtils.GetVisibleDefaultView3d(resultRecord, null);
                }
                else
                {
                    activeView = ResultRecordUtils.GetVisibleView3d(resultRecord, DetectViewModel.Isolating, DetectViewModel.Sectioning, null);
                }
                

                if(needCreate && activeView is null)
                    activeView = ViewUtils.CreateView3d(doc, null);
            }

            return activeView;
        }
        /// <summary>
        /// Base delay for queued callbacks: the wait after opening a view in Locate, and the
        /// spacing added between export steps.
        /// </summary>
        private static readonly int _delay = 100;

        /// <summary>
        /// Replaces the locate AVF highlight in the view with one for this item and stores it in
        /// the document's locate AVF cache under the view id and the record's UniqueId. Returns the
        /// face shell solid, or null when no AVF was produced. Inside this static method
        /// DetectViewModel names the type, so RemoveLocateAvfHighlight is a static member.
        /// </summary>
        private static Solid HightLightElementAvfFaceShell(IResultItem resultItem, Autodesk.Revit.DB.View view)
        {
            resultItem.AssertNotNull("resultItem");
            view.AssertNotNull("view");

            // The cache is keyed by document guid, so a document without one throws before the old
            // highlight is removed.
            if(!DocInfoManager.TryGetGuid(view.Document, out Guid docGuid))
                throw new DocumentHasNoGuidException("文档没有 Guid");
            DetectViewModel.RemoveLocateAvfHighlight(view);
            var avf = LocateUtils.AvfHighlight(resultItem, view, out Solid faceShell);
            if(avf is null) return null;
            docGuid.AssertNotEmpty("docGuid");
            var cache = AvfCacheManager.GetOrCreateAvfLocateCache(docGuid);
            cache.Add(view.Id, resultItem.Record.UniqueId, avf);
            return faceShell;
        }

        /// <summary>
        /// Record overload with the same steps; the highlight covers all of the record's elements
        /// rather than one item.
        /// </summary>
        private static Solid HightLightElementAvfFaceShell(IResultRecord resultRecord, Autodesk.Revit.DB.View view)
        {
            resultRecord.AssertNotNull("resultRecord");
            view.AssertNotNull("view");

            if (!DocInfoManager.TryGetGuid(view.Document, out Guid docGuid))
                throw new DocumentHasNoGuidException("文档没有 Guid");
            DetectViewModel.RemoveLocateAvfHighlight(view);
            var avf = LocateUtils.AvfHighlight(resultRecord, view, out Solid faceShell);
            if (avf is null) return null;
            docGuid.AssertNotEmpty("docGuid");
            var cache = AvfCacheManager.GetOrCreateAvfLocateCache(docGuid);
            cache.Add(view.Id, resultRecord.UniqueId, avf);
            return faceShell;
        }

        /// <summary>
        /// Shows the export dialog and confirms overwriting an existing file. When screenshots are
        /// requested, it copies the dialog's sectioning, isolating and AVF choices into
        /// DetectViewModel, where they also stay in effect for later locating. It then puts the
        /// result, its records, document and document title into ExportData and starts the queued
        /// export.
        /// </summary>
        public void Export()
        {
            if(DisplayResult.Result is null) return;
            var form = Singleton<ViewModel.ViewModelLocator>.Instance.ExportResults;
            form.DetectType = DisplayResult.Result.DetectType;
            var dialogResult = UiCommon.UiUtil.ShowDialog(form);

            if(dialogResult != true)
                return;

            string file = form.GetFilePath();
            if(File.Exists(file)){
                var messageBoxResult
                    = MessageBox.Show("该名称的分析报告文件已经存在，是否覆盖？",
                        "提示",
                        MessageBoxButton.YesNo, MessageBoxImage.Question);
                if(messageBoxResult != MessageBoxResult.Yes)
                    return;
            }

            bool exportImage = form.ExportImage;
            // 如果用户指定了输出视图截图，则修改设置。
            if(exportImage){
                this.DetectViewModel.Sectioning = form.Sectioning;
                this.DetectViewModel.Isolating = form.Isolating;
                this.DetectViewModel.AvfHighlighting = form.AvfHighlighting;
            }

            var exportData = new ExportData {
                ExportImage = exportImage,
                Result = DisplayResult?.Result
            };
            exportData.Records = exportData.Result?.Records;
            exportData.Doc = exportData.Result?.GetDocument();
            exportData.Name = exportData.Doc?.Title;

            ExportAsync(file, exportData);
        }

        /// <summary>
        /// Export needs a result with at least one record.
        /// </summary>
        public bool CanExport()
        {
            if(DisplayResult.Result is null) return false;
            if(DisplayResult.Result.Records.IsEmpty()) return false;

            return true;
        }

        // Export 里面会执行这个异步方法。
        private void ExportAsync(string file, ExportData exportData)
        {
            // It queues up to three ExternalEventHelper callbacks: choose the capture view,
            // capture images, write the report. They share state through _exportAssist and
            // exportData, and the method returns right away.
            exportData.AssertNotNull("exportData");

            _exportAssist.Clear();

            ExternalProgress progress = null;
            var count = exportData.Records.Count;

            // A progress window appears when images are captured or there are at least 2000
            // records; otherwise progress stays null and later steps call it with null-conditional
            // operators.
            if(exportData.ExportImage || exportData.Records.Count >= 2000){
                // 导出过程有进度条
                progress = new ExternalProgress {
                    Title = "正在输出报告...",
                    Maximum = count
                };
                progress.Start(Workspace.RevitWindowHandle);
            }

            bool needOpen = false;
            int delay = _delay;

            // needOpen is true when the capture view is not open yet; only then are the later
            // steps delayed.
            if(exportData.ExportImage) {
                // 模型有可能没有本地文件。
                string s = null;

                if (DetectViewModel.Sectioning) {
                    var view = ViewUtils.GetDefaultView3d(Workspace.Doc)
                        ?? ViewUtils.GetViewByName(Workspace.Doc, AppContext.Global.ExportCaptureViewName);
                    if(view is Autodesk.Revit.DB.View3D view3d)
                        needOpen = !view3d.IsOpened();
                }else
                    needOpen = !Workspace.Doc.ActiveView.IsOpened();

                s = Workspace.Doc.PathName;
                // The wait grows with the model file size, 100 for each full 10 MB. Example: a 250
                // MB file gives 250 / 10 = 25, times 100 = 2500, and a file under 10 MB gives 0. A
                // model without a path keeps the default 100.
                if (needOpen && !s.IsNullOrEmpty()) {
                    var fi = new FileInfo(s);
                    var size = fi.Length / 1024 / 1024;
                    delay = ((int)size / 10) * 100;
                }

                // First callback: picks the capture view and stores it in _exportAssist, then
                // activates it. With sectioning this is the default 3D view or a named all-visible
                // 3D view; otherwise it is the current view.
                ExternalEventHelper.Invoke(uiApp =>{
                    var cmd = new CmdAid(uiApp);
                    if (DetectViewModel.Sectioning)
                    {
                        var captureView3d = ViewUtils.GetDefaultView3d(cmd.Doc)
                            ?? ViewUtils.GetOrCreateAllVisibleView3d(Workspace.Doc, AppContext.Global.ExportCaptureViewName);
                        _exportAssist.CaptureView3d = captureView3d;
                        _exportAssist.CaptureView = captureView3d;
                        captureView3d.SetActive();
                    }
                    else {
                        var captureView = cmd.View;
                        _exportAssist.CaptureView3d = null;
                        _exportAssist.CaptureView = captureView;
                        captureView.SetActive();
                    }
                            
                });

                // Second callback: captures images inside a TransactionGroup. RollBack in finally
                // undoes the model changes committed while capturing, even when capturing throws.
                ExternalEventHelper.InvokeDelay(needOpen ? (delay) : 0,
                uiApp => {
                    var cmd = new CmdAid(uiApp);
                    _exportAssist.Doc = cmd.Doc;
                    _exportAssist.ActiveView = _exportAssist.Doc.ActiveView;

                    using(var tr = new TransactionGroup(cmd.Doc,
                        "导出报告 视图截图。"))
                    {
                        // 不取消事务，图形会有变化
                        tr.Start();
                        try{
                            // FillImages is reached only when ExportImage is true, which is also
                            // when progress was created, so it can use progress without a null
                            // check.
                            FillImages(exportData.Records, exportData, progress);
                        } finally{
                            // 事务回滚
                            tr.RollBack();
                        }
                    }
                });
            }

            // Third callback: runs 2 * _delay after the capture step's wait when a view had to be
            // opened (2500 becomes 2700 in the example above), otherwise at once. It writes
            // nothing if the user has cancelled the progress window.
            ExternalEventHelper.InvokeDelay(needOpen ? (delay + 2 * _delay) : 0, uiApp =>{
                var cmd = new CmdAid(uiApp);
                if(progress?.CancellationTokenSource.IsCancellationRequested == true)
                    return;
                int failedCount;

                // On success the progress window is closed. On failure it is disposed, the error
                // is shown and the completion prompt is skipped.
                try{
                    ExportManager.Export(file, exportData, progress);
                    progress?.Close();
                } catch(Exception ex){
                    progress?.Dispose();
                    RevitCommon.Util.ShowTaskDialog("导出过程出现异常：" + Environment.NewLine +
                        ex.Message, "");
                    return;
                }

                // Records that FillImages put in ImageErrorRecords are reported by count only; the
                // report is still written.
                failedCount = exportData.ImageErrorRecords.Count;
                if(failedCount > 0)
                    MessageBox.Show($"有 {failedCount} 个结果条目在视图中不存在，或者截图出错，没有图片。");

                var messageBoxResult = UiCommon.CustomMessageBox
                    .ShowYesNoCancel($"导出完成：{file}。",
                        "管综易",
                        "打开文件(_O)",
                        "打开文件夹(_D)",
                        "关闭"
                    );

                // Yes opens the file with its default program and No opens Explorer with the file
                // selected. Quotes are stripped from the path so the quoted /select argument stays
                // well-formed. Any other choice just closes.
                switch(messageBoxResult){
                    case MessageBoxResult.Yes:
                        Process.Start(file);
                        break;
                    case MessageBoxResult.No:
                        Process.Start("explorer.exe", $"/select,\"{file.Replace("\"", string.Empty)}\"");
                        break;
                    default:
                        return;
                }
            });
        }

        // 获取截图
        private void FillImages(ICollection<IResultRecord> records,
            ExportData exportData, ExternalProgress progress)
        {
            // Walks every record but recaptures only those with no stored Images whose earlier
            // capture is missing or was taken with other settings. Example: a record captured with
            // isolating on is captured again when isolating is now off. Since && binds tighter
            // than ||, the AVF setting is compared only for records that are not
            // DistanceResultRecordBase.
            int index = 0;

            foreach(var r in records){
                if(progress.CancellationTokenSource.IsCancellationRequested)
                    return;
                // 已有截图的结果不重新获取。
                if(r.Images.IsEmpty()){
                    // 当前截图设置与截图时的设置不符，重新获取截图。
                    if(r.CapturedImage == null
                        || r.CapturedImage.Isolating != DetectViewModel.Isolating
                        || r.CapturedImage.Sectioning != DetectViewModel.Sectioning
                        || !(r is DistanceResultRecordBase)
                            && r.CapturedImage.AvfHighlighting != DetectViewModel.AvfHighlighting){
                        if(!FillImages(r)){
                            // 标记截图失败
                            exportData.ImageErrorRecords.Add(r);
                        }

                        // Cancellation is checked before and after each capture, so a cancel stops
                        // the loop after at most the current image.
                        if(progress.CancellationTokenSource.IsCancellationRequested)
                            return;
                        progress?.SetValue(index);
                    }
                }

                // index also grows for skipped records, so the progress bar shows the position in
                // the list rather than the number of captures.
                ++index;
            }
        }

        /// <summary>
        /// Arranges the view for one record and exports the current view as a 400-pixel image
        /// fitted to the page. The file goes into the result's capture directory under a new GUID
        /// name with a .jpg extension. Returns false and keeps the old image data when the view
        /// cannot show the elements; returns false and clears CapturedImage when the export throws.
        /// </summary>
        private bool FillImages(IResultRecord resultRecord)
        {
            resultRecord.AssertNotNull("resultRecord");
            bool suc = CaptureImageVisitor(resultRecord);

            if(!suc)
                return false;

            string imagePath
                = Guid.NewGuid().ToString() + ".jpg";

            string dir = resultRecord.Result.GetCapturedImagesDir();
            if(!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, imagePath);

            var option = new ImageExportOptions {
                ZoomType = ZoomFitType.FitToPage,
                PixelSize = 400,
                ExportRange = ExportRange.CurrentView,
                FilePath = file
            };

            try{
                _exportAssist.Doc.ExportImage(option);
            } catch(Exception){
                // 清空截图
                resultRecord.CapturedImage = null;
                return false;
            }

            // Only the file name is stored, together with the settings used, so FillImages can
            // tell on a later export whether the image still matches.
            if(resultRecord.CapturedImage == null){
                resultRecord.CapturedImage = new CapturedImage(
                    imagePath,
                    DetectViewModel.Isolating,
                    DetectViewModel.Sectioning,
                    DetectViewModel.AvfHighlighting
                );
            } else{
                resultRecord.CapturedImage.FileName = imagePath;
                resultRecord.CapturedImage.Isolating = DetectViewModel.Isolating;
                resultRecord.CapturedImage.Sectioning = DetectViewModel.Sectioning;
                resultRecord.CapturedImage.AvfHighlighting = DetectViewModel.AvfHighlighting;
            }

            return true;
        }

        /// <summary>
        /// Prepares the capture view for one record. Returns false when no element is valid or a
        /// valid one is not visible there. The sectioning path follows the order of
        /// JumpWithSectioning. The normal path isolates first, like JumpForNormal, and also turns
        /// 3D views to the fixed direction. Both scale the zoom box by 0.7 before fitting.
        /// </summary>
        private bool CaptureImageVisitor(IResultRecord resultRecord)
        {
            resultRecord.AssertNotNull("resultRecord");

            var elemWraps = resultRecord.GetElemWraps()
                .Where(it => it.IsValid)
                .ToList();
            if(elemWraps.IsEmpty()) return false;

            Autodesk.Revit.DB.Outline box;
            if (DetectViewModel.Sectioning)
            {
                var activeView3d = _exportAssist.CaptureView3d;
                Autodesk.Revit.DB.View activeView = activeView3d;
                if (!LocateUtils.IsAllVisible(activeView3d, true, true, elemWraps))
                    return false;
                ViewSectioning(activeView3d);
                LocateUtils.SelectHostElems(resultRecord, activeView);
                if (DetectViewModel.AvfHighlighting)
                    HightLightElementAvfFaceShell(resultRecord, activeView);
                LocateUtils.ShowSectioning(resultRecord, activeView3d);
                if (DetectViewModel.Isolating)
                    LocateUtils.ShowIsolating(resultRecord, activeView);
                else if (activeView.IsTemporaryHideIsolateActive())
                    activeView3d.CancelIsolate();

                box = LocateUtils.GetZoomBox(resultRecord, activeView);
                box.Scale(0.7);
                LocateUtils.ShowZoomFit(box, activeView3d);
            }
            else
            {
                var activeView = _exportAssist.CaptureView;
                if (!LocateUtils.IsAllVisible(activeView, true, elemWraps))
                    return false;
                if (DetectViewModel.Isolating)
                    LocateUtils.ShowIsolating(resultRecord, activeView);
                if (activeView is Autodesk.Revit.DB.View3D view3d)
                    ViewSectioning(view3d);
                LocateUtils.SelectHostElems(resultRecord, activeView);
                if (DetectViewModel.AvfHighlighting)
                    HightLightElementAvfFaceShell(resultRecord, activeView);
                box = LocateUtils.GetZoomBox(resultRecord, activeView);
                box.Scale(0.7);
                LocateUtils.ShowZoomFit(box, activeView);
            }
            return true;
        }

        /// <summary>
        /// Turns a valid 3D view to look along (1, 1, -1), a diagonal pointing downward; null or
        /// deleted views are left unchanged.
        /// </summary>
        private void ViewSectioning(Autodesk.Revit.DB.View3D view3d) {
            if(view3d != null && view3d.IsValidObject)
                view3d.OrientTo(new XYZ(1, 1, -1));
        }

        /// <summary>
        /// Drops the cached views and the export document so later calls do not use stale Revit
        /// objects.
        /// </summary>
        public void ClearLocateAssist()
        {
            _locateAssist.Clear();
            _exportAssist.Clear();
        }

        /// <summary>
        /// Empties the shown result and the selection, then the cached views.
        /// </summary>
        public void Clear()
        {
            DisplayResult.Clear();
            CurrentRecord = null;
            ClearLocateAssist();
        }

        /// <summary>
        /// Unregisters every Messenger handler for this instance, runs the base cleanup, then
        /// clears all state.
        /// </summary>
        public override void Cleanup()
        {
            Messenger.Default.Unregister(this);
            base.Cleanup();

            Clear();
        }

        /// <summary>
        /// CandidateView3d is read only as a seed when finding the sectioning view; Clear resets
        /// both views.
        /// </summary>
        private class LocateAssist
        {
            internal Autodesk.Revit.DB.View3D CandidateView3d { get; set; }

            internal Autodesk.Revit.DB.View3D SectioningView3d { get; set; }

            internal void Clear()
            {
                CandidateView3d = null;
                SectioningView3d = null;
            }
        }

        /// <summary>
        /// The capture callback sets Doc and ActiveView. The view-choosing callback sets
        /// CaptureView and CaptureView3d, leaving CaptureView3d null when not sectioning.
        /// </summary>
        private class ExportAssist
        {
            internal Autodesk.Revit.DB.Document Doc { get; set; }

            internal Autodesk.Revit.DB.View ActiveView { get; set; }

            internal Autodesk.Revit.DB.View CaptureView { get; set; }

            internal Autodesk.Revit.DB.View3D CaptureView3d { get; set; }

            internal void Clear()
            {
                Doc = null;
                ActiveView = null;
                CaptureView = null;
                CaptureView3d = null;
            }
        }
    }
}
