/*
 * Drives a Revit tool that creates sleeves and openings where picked MEP curves pass through
 * building elements. Most settings properties write through to CreateOpeningModel and are saved to
 * Workspace.GuiConfig; Init reads them back when the view opens. Once the window has rendered, the
 * base-class loop runs SingleLoop. PickMulti fills _pickedElemWraps with host-document elements
 * and, optionally, with elements from linked files. Commit feeds those elements and the active
 * rule to a DetectAgent, then creates an opening for each result record that has no existing
 * opening.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Common;
using Common.Collections;
using Detection;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using MainUi.Detection;
using MainUi.ViewModel;
using MvvmDialogs;
using RevitCommon;
using UiCommon;
using Wintellect.PowerCollections;
using MessageBox = System.Windows.MessageBox;
using OpeningPipeType = Detection.OpeningPipeType;

#nullable enable

namespace MainUi.Opening
{
    [SuppressMessage("ReSharper", "CanBeReplacedWithTryCastAndCheckForNull")]
    [SuppressMessage("ReSharper", "NotAccessedField.Local")]
    [SuppressMessage("ReSharper", "ConvertToAutoPropertyWithPrivateSetter")]
    [SuppressMessage("ReSharper", "UseCollectionCountProperty")]
    [SuppressMessage("ReSharper", "ConvertTypeCheckPatternToNullCheck")]
    public class CreateOpeningsViewModel : UiCommon.NaiveVmBase
    {
        /// <summary>
        /// Decides whether the reminder is shown before the second, linked-file pick. It turns
        /// false only when the user confirms that dialog with NotPromptNext checked. It is not
        /// saved, so the reminder comes back for a new view model.
        /// </summary>
        private bool _firstCheckedLink = true;
        /// <summary>
        /// Holds the current selection. PickMulti clears it at the start of every pick attempt and
        /// then fills it. SingleLoop commits only when it is non-empty, and Commit hands it to the
        /// detection agent.
        /// </summary>
        private readonly List<ElemWrap> _pickedElemWraps = new();
        private CreateOpeningModel? _model;
        /// <summary>
        /// Changed only through CurrentRule, so every assignment also updates the saved rule name.
        /// </summary>
        private IRule? _currentRule;
        /// <summary>
        /// Starts true, but Init overwrites it with the saved OpeningAllowLinkedInstance value.
        /// </summary>
        private bool _revitLink = true;
        private readonly RelayCommand? _checkCreateOpeningCmd;
        private readonly RelayCommand _dimentionConfigCmd;
        private readonly RelayCommand<OpeningSpecies> _removeFamilyCmd;
        public CreateOpeningsViewModel()
        {
            // Model is assigned first because every settings property reads or writes it,
            // including the CanExecute check of the command below.
            Model = new CreateOpeningModel();

            // Clearing a family goes through the matching property setter, which saves null to
            // GuiConfig. An OpeningSpecies outside the five handled values throws
            // NotSupportedException in both the execute and the CanExecute delegates.
            _removeFamilyCmd = new RelayCommand<OpeningSpecies>(a =>
            {
                switch (a)
                {
                    case OpeningSpecies.Pipe:
                        PipeFamilyName = null;
                        break;
                    case OpeningSpecies.RoundDuct:
                        RoundDuctFamilyName = null;
                        break;
                    case OpeningSpecies.RectDuct:
                        RectDuctFamilyName = null;
                        break;
                    case OpeningSpecies.CableTray:
                        CableTrayFamilyName = null;
                        break;
                    case OpeningSpecies.Conduit:
                        ConduitFamilyName = null;
                        break;
                    default:
                        throw new NotSupportedException();
                }
                PickingTracker.ContinuePicking();
            }, a =>
            {
                // The command is enabled only while that species has a family name. Clearing an
                // already cleared family is therefore not offered.
                switch (a)
                {
                    case OpeningSpecies.Pipe:
                        return PipeFamilyName != null;
                    case OpeningSpecies.RoundDuct:
                        return RoundDuctFamilyName != null;
                    case OpeningSpecies.RectDuct:
                        return RectDuctFamilyName != null;
                    case OpeningSpecies.CableTray:
                        return CableTrayFamilyName != null;
                    case OpeningSpecies.Conduit:
                        return ConduitFamilyName != null;
                    default:
                        throw new NotSupportedException();
                }
            });
            // Opens the dimension settings as a modal dialog owned by this view model; the dialog
            // result is discarded.
            _dimentionConfigCmd = new RelayCommand
            (
                () =>
                {
                    var drvm = new DimentionConfigWindowViewModel();
                    _ = ViewModelLocator.Instance.DialogService.ShowDialog(this, drvm);
                }
            );
        }

        protected override void Init()
        {
            // Another part of the UI sends the plain string "RulesChanged", compared ordinally.
            // Raising a change for Rules makes bindings re-read it, and that re-read reloads the
            // rules from RuleManager.
            Messenger.Default.Register<string>(this, a =>
            {
                if (a.Equals("RulesChanged", StringComparison.Ordinal))
                {
                    RaisePropertyChanged<IList<IRule>>(() => Rules);
                }
            });

            // Restores the rule whose name matches the saved name and otherwise falls back to the
            // first rule. CurrentRule is null when no opening rules exist, and IsCreateByRule then
            // fails in GetOrCreateRule.
            CurrentRule = Rules.FirstOrDefault(a => a.Name.OrdinalEquals(Workspace.GuiConfig.OpeningCurrentRuleName, false))
                          ?? Rules.FirstOrDefault();

            GuiConfig guiConfig = Workspace.GuiConfig;

            // Each of these setters writes its value straight back to GuiConfig, so restoring is a
            // round trip. The host-category setters skip values already reflected in
            // Model.HostCategories.
            IsCreateByRule = guiConfig.OpeningIsCreateByRule;
            IncludeHostWall = guiConfig.OpeningWallChecked;
            IncludeHostFloor = guiConfig.OpeningFloorChecked;
            IncludeHostCeiling = guiConfig.OpeningCeilingChecked;
            IncludeHostRoof = guiConfig.OpeningRoofChecked;
            IncludeHostBeam = guiConfig.OpeningStructuralFramingChecked;
            IncludeHostColumn = guiConfig.OpeningStructuralColumnChecked;
            Insulation = guiConfig.OpeningIfWithInsulation;
            WallOpeningOrthogonal = guiConfig.OpeningWallOpeningOrthogonal;
            FittingOpening = guiConfig.OpeningFittingOpening;
            RevitLink = guiConfig.OpeningAllowLinkedInstance;

            // Picks the entry of b that matches a and otherwise the first entry of b; it returns
            // null only when b is empty. For example, a saved name "X" with choices ["A","B"]
            // yields "A", and a null a is treated as an empty string.
            string? Func(string? a, IEnumerable<string> b)
            {
                if (a is null)
                    a = string.Empty;
                return b.FirstOrDefault(s => a.OrdinalEquals(s, false)) ?? b.FirstOrDefault();
            }

            // A family is restored only when the config holds a non-empty name. A symbol is
            // restored only after its family resolved, because the symbol list (e.g. PipeSymbols)
            // is built from the family name just set. Swapping these two lines would read symbols
            // of a missing family.
            PipeFamilyName = guiConfig.OpeningPipeFamily.IsNullOrEmpty() ? null : Func(guiConfig.OpeningPipeFamily, PipeFamilies);
            PipeSymbolName = PipeFamilyName.IsNullOrEmpty() ? null : Func(guiConfig.OpeningPipeSymbol, PipeSymbols);

            RoundDuctFamilyName = guiConfig.OpeningRoundDuctFamily.IsNullOrEmpty() ? null : Func(guiConfig.OpeningRoundDuctFamily, RoundDuctFamilies);
            RoundDuctSymbolName = RoundDuctFamilyName.IsNullOrEmpty() ? null : Func(guiConfig.OpeningRoundDuctSymbol, RoundDuctSymbols);

            RectDuctFamilyName = guiConfig.OpeningRectangularDuctFamily.IsNullOrEmpty() ? null : Func(guiConfig.OpeningRectangularDuctFamily, RectDuctFamilies);
            RectDuctSymbolName = RectDuctFamilyName.IsNullOrEmpty() ? null : Func(guiConfig.OpeningRectangularDuctSymbol, RectDuctSymbols);

            CableTrayFamilyName = guiConfig.OpeningCableTrayFamily.IsNullOrEmpty() ? null : Func(guiConfig.OpeningCableTrayFamily, CableTrayFamilies);
            CableTraySymbolName = CableTrayFamilyName.IsNullOrEmpty() ? null : Func(guiConfig.OpeningCableTraySymbol, CableTraySymbols);

            ConduitFamilyName = guiConfig.OpeningConduitFamily.IsNullOrEmpty() ? null : Func(guiConfig.OpeningConduitFamily, ConduitFamilies);
            ConduitSymbolName = ConduitFamilyName.IsNullOrEmpty() ? null : Func(guiConfig.OpeningConduitSymbol, ConduitSymbols);
        }

        protected override void Reset()
        {
            // Drops the "RulesChanged" subscription made in Init, so a reset view model no longer
            // reacts to messages.
            Messenger.Default.Unregister(this);
        }

        internal List<ElemWrap> PickedElemWraps => _pickedElemWraps;
        public CreateOpeningModel Model
        {
            get { return _model; }
            set { _ = Set(() => Model, ref _model, value); }
        }
        /// <summary>
        /// The checkbox state lives only in Model.HostCategories; there is no backing field. The
        /// equality guard keeps the category from being added twice and keeps the config from being
        /// rewritten for an unchanged value.
        /// </summary>
        public bool IncludeHostWall
        {
            get { return Model.HostCategories.Contains(BuiltInCategory.OST_Walls); }
            set
            {
                if (IncludeHostWall == value)
                    return;
                Workspace.GuiConfig.OpeningWallChecked = value;
                if (value)
                    Model.HostCategories.Add(BuiltInCategory.OST_Walls);
                else
                    Model.HostCategories.Remove(BuiltInCategory.OST_Walls);
                this.RaisePropertyChanged();
                // Changing which hosts count resumes picking through PickingTracker. The other
                // four host setters below follow this same pattern with their own category and
                // config key.
                PickingTracker.ContinuePicking();
            }
        }
        public bool IncludeHostFloor
        {
            get { return Model.HostCategories.Contains(BuiltInCategory.OST_Floors); }
            set
            {
                if (IncludeHostFloor == value)
                    return;
                Workspace.GuiConfig.OpeningFloorChecked = value;
                if (value)
                    Model.HostCategories.Add(BuiltInCategory.OST_Floors);
                else
                    Model.HostCategories.Remove(BuiltInCategory.OST_Floors);
                this.RaisePropertyChanged();
                PickingTracker.ContinuePicking();
            }
        }
        public bool IncludeHostCeiling
        {
            get { return Model.HostCategories.Contains(BuiltInCategory.OST_Ceilings); }
            set
            {
                if (IncludeHostCeiling == value)
                    return;
                Workspace.GuiConfig.OpeningCeilingChecked = value;
                if (value)
                    Model.HostCategories.Add(BuiltInCategory.OST_Ceilings);
                else
                    Model.HostCategories.Remove(BuiltInCategory.OST_Ceilings);
                this.RaisePropertyChanged();
                PickingTracker.ContinuePicking();
            }
        }
        public bool IncludeHostRoof
        {
            get { return Model.HostCategories.Contains(BuiltInCategory.OST_Roofs); }
            set
            {
                if (IncludeHostRoof == value)
                    return;
                Workspace.GuiConfig.OpeningRoofChecked = value;
                if (value)
                    Model.HostCategories.Add(BuiltInCategory.OST_Roofs);
                else
                    Model.HostCategories.Remove(BuiltInCategory.OST_Roofs);
                this.RaisePropertyChanged();
                PickingTracker.ContinuePicking();
            }
        }
        public bool IncludeHostBeam
        {
            get { return Model.HostCategories.Contains(BuiltInCategory.OST_StructuralFraming); }
            set
            {
                if (IncludeHostBeam == value)
                    return;
                Workspace.GuiConfig.OpeningStructuralFramingChecked = value;
                if (value)
                    Model.HostCategories.Add(BuiltInCategory.OST_StructuralFraming);
                else
                    Model.HostCategories.Remove(BuiltInCategory.OST_StructuralFraming);
                this.RaisePropertyChanged();
                PickingTracker.ContinuePicking();
            }
        }
        public bool IncludeHostColumn
        {
            get { return Model.HostCategories.Contains(BuiltInCategory.OST_StructuralColumns); }
            set
            {
                if (IncludeHostColumn == value)
                    return;
                Workspace.GuiConfig.OpeningStructuralColumnChecked = value;
                if (value)
                    Model.HostCategories.Add(BuiltInCategory.OST_StructuralColumns);
                else
                    Model.HostCategories.Remove(BuiltInCategory.OST_StructuralColumns);
                this.RaisePropertyChanged();
                PickingTracker.ContinuePicking();
            }
        }
        /// <summary>
        /// Unlike the host setters, there is no equality guard, so every assignment saves and
        /// notifies. Picking is not resumed for this flag.
        /// </summary>
        public bool Insulation
        {
            get { return Model.Insulation; }
            set
            {
                Model.Insulation = value;
                Workspace.GuiConfig.OpeningIfWithInsulation = value;
                this.RaisePropertyChanged();
            }
        }
        public bool WallOpeningOrthogonal
        {
            get { return Model.WallOpeningOrthogonal; }
            set
            {
                Model.WallOpeningOrthogonal = value;
                // Saves the value read back from the model rather than the incoming value, so
                // GuiConfig stores whatever the model kept.
                Workspace.GuiConfig.OpeningWallOpeningOrthogonal = Model.WallOpeningOrthogonal;
                this.RaisePropertyChanged();
            }
        }
        public bool FittingOpening
        {
            get { return Model.FittingOpening; }
            set
            {
                Model.FittingOpening = value;
                Workspace.GuiConfig.OpeningFittingOpening = Model.FittingOpening;
                this.RaisePropertyChanged();
                PickingTracker.ContinuePicking();
            }
        }
        /// <summary>
        /// Switches GetOrCreateRule between the selected CurrentRule and a rule built from the
        /// Model settings.
        /// </summary>
        public bool IsCreateByRule
        {
            get => Model.IsCreateByRule;
            set
            {
                if (Model.IsCreateByRule == value)
                    return;
                Workspace.GuiConfig.OpeningIsCreateByRule = value;
                Model.IsCreateByRule = value;
                this.RaisePropertyChanged();
                PickingTracker.ContinuePicking();
            }
        }
        public IRule? CurrentRule
        {
            get => _currentRule;
            set
            {
                // The name is saved before the equality check, so even an unchanged assignment
                // rewrites it; a null rule saves a null name. Picking resumes only when Set
                // reports a real change.
                Workspace.GuiConfig.OpeningCurrentRuleName = value?.Name;
                if (!Set(ref _currentRule, value))
                    return;
                PickingTracker.ContinuePicking();
            }
        }
        /// <summary>
        /// Every read reloads the rules, so Init's two reads and each bound refresh hit
        /// RuleManager.LoadRules. A load error is shown as a message, and whatever GetRules then
        /// holds for DetectType.Opening is still returned.
        /// </summary>
        public IList<IRule> Rules
        {
            get
            {
                try
                {
                    RuleManager.LoadRules();
                }
                catch (Exception e)
                {
                    UiUtil.ShowMessageBox(e.Message);
                }
                return RuleManager.RulesModel.GetRules(DetectType.Opening);
            }
        }
        /// <summary>
        /// Controls whether linked-file instances pass the selection filter. HandleKeyUp toggles it
        /// with L, and the config is saved only when the value actually changes.
        /// </summary>
        public bool RevitLink
        {
            get => _revitLink;
            set
            {
                if (!Set(ref _revitLink, value))
                    return;
                Workspace.GuiConfig.OpeningAllowLinkedInstance = value;
                this.RaisePropertyChanged();
                PickingTracker.ContinuePicking();
            }
        }
        public RelayCommand CheckCreateOpeningCmd => _checkCreateOpeningCmd;
        public RelayCommand DimentionConfigCmd => _dimentionConfigCmd;
        public RelayCommand<OpeningSpecies> RemoveFamilyCmd => _removeFamilyCmd;

        /// <summary>
        /// Starts the pick-and-commit loop once the window is shown.
        /// </summary>
        protected override void ContentRendered()
        {
            RaiseLoopCmd.Execute(null);
        }

        protected override void SingleLoop(UIApplication uiApp)
        {
            // A commit is attempted only when picking left at least one element in
            // _pickedElemWraps. A cancelled pick or a rule error leaves it empty.
            TryPickMulti(uiApp);

            if (_pickedElemWraps.Any())
                TryCommit(uiApp);
        }

        /// <summary>
        /// Repeats while Repick is true, and each pass starts from an empty selection and a freshly
        /// built rule and filter. Picking happens in two stages. First, host elements and whole
        /// link instances are picked. Then, if any link instance was picked, elements inside those
        /// links are picked.
        /// </summary>
        protected override void PickMulti(UIApplication uiApp)
        {
            CmdAid aid = new(uiApp);
            do
            {
                Repick = false;
                _pickedElemWraps.Clear();
                OpeningRule? rule = null;
                SelectionFilter? filter = null;
                try
                {
                    rule = GetOrCreateRule();
                    filter = rule.CreateSelectionFilter();
                    // Link instances are offered in the first stage only while RevitLink is on.
                    filter.AllowLinkInstance = RevitLink;
                }
                catch (Exception ex)
                {
                    string err = $"生成规则出现错误：{ex.Message}，无法生成洞口。";
                    ViewModelLocator.Instance.DialogService.ShowMessageBox(this, err, "错误", MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    // A rule that cannot be built ends both the repick loop and the outer loop.
                    // The selection stays empty, so nothing is committed.
                    Repick = false;
                    LoopNext = false;
                    break;
                }

                MultiPicker picker = new(aid.UiDoc)
                {
                    Filter = filter,
                    Prompt = $"拾取“管线”和被其贯穿的“构筑物”以生成套管和洞口，右键、空格或回车完成"
                };

                switch (picker.Execute())
                {
                    case PickerResult.Finished:
                        // The message differs by case: nothing picked at all, or only link
                        // instances and no elements of the current document. Both cases pick
                        // again.
                        if (picker.PickedData.HostElemWraps.IsEmpty())
                        {
                            _ = MessageBox.Show(picker.PickedData.LinkInstanceWraps.IsEmpty()
                                ? "未选取任何图元，请重新选择。"
                                : "不可分析纯链接文件，必须含有当前项目中的图元，请重新选择。");
                            Repick = true;
                        }
                        else
                        {
                            Repick = false;
                            _pickedElemWraps.AddRange(picker.PickedData.HostElemWraps);
                            if (!picker.PickedData.LinkInstanceWraps.IsEmpty())
                            {
                                // The reminder appears before the first linked-file pick and stays
                                // shown until the user confirms it with NotPromptNext set.
                                if (_firstCheckedLink)
                                {
                                    RemindWindow remindWindow = new(
                                        "请继续在链接文件中选取需要参与分析的图元。");
                                    Workspace.RevitWindow.SetWpfOwner(remindWindow);
                                    bool? dr = remindWindow.ShowDialog();
                                    if (dr == true)
                                        _firstCheckedLink = !remindWindow.NotPromptNext;
                                }

                                aid.UiDoc.UpdateAllOpenViews();

                                MultiPicker linkPicker = new(aid.UiDoc);
                                // The same filter is reused for the second stage, narrowed to the
                                // link instances picked in the first stage.
                                filter.SetAllowedLinkIds(picker.PickedData.LinkInstanceIds);
                                linkPicker.Filter = filter;
                                linkPicker.PickObjType = ObjectType.LinkedElement;
                                linkPicker.Prompt = $"拾取链接文件中的图元，右键、空格或回车完成。";
                                PickerResult linkPickResult = linkPicker.Execute();
                                // If the linked-file pick is not finished, the method returns with
                                // the host elements still collected. SingleLoop then commits those
                                // without any linked elements.
                                if (linkPickResult != PickerResult.Finished)
                                {
                                    Repick = false;
                                    return;
                                }
                                _pickedElemWraps.AddRange(linkPicker.PickedData.LinkElemWraps);
                            }
                            Repick = _pickedElemWraps.IsEmpty();
                        }

                        break;
                    case PickerResult.Cancelled:
                        Repick = false;
                        LoopNext = false;
                        // Cancelling stops the outer loop and tells the view through the
                        // messenger.
                        Messenger.Default.Send(UiCommon.MessageToken.CancelToView);
                        break;
                    case PickerResult.Undoing:
                    case PickerResult.Redoing:
                        // The reloop is started without awaiting it. Repick is still false from
                        // the top of this pass, so the do-while exits.
                        _ = BreakAndReloopAsync();
                        break;
                    default:
                        // Any other picker result simply repeats the pick.
                        Repick = true;
                        break;
                }
            } while (Repick);
        }

        /// <summary>
        /// A one-stage variant of PickMulti. When RevitLink is on, it uses LinkMultiPicker instead
        /// of MultiPicker, and it does not set AllowLinkInstance on the filter.
        /// </summary>
        protected void PickMulti2(UIApplication uiApp)
        {
            CmdAid aid = new(uiApp);
            do
            {
                Repick = false;
                _pickedElemWraps.Clear();
                OpeningRule? rule = null;
                ISelectionFilter? filter = null;
                try
                {
                    rule = GetOrCreateRule();
                    filter = rule.CreateSelectionFilter();
                }
                catch (Exception ex)
                {
                    string err = $"生成规则出现错误：{ex.Message}，无法生成洞口。";
                    ViewModelLocator.Instance.DialogService.ShowMessageBox(this, err, "错误", MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    Repick = false;
                    LoopNext = false;
                    break;
                }

                MultiPickerBase picker;
                if (!RevitLink)
                    picker = new MultiPicker(uiApp.ActiveUIDocument);
                else
                    picker = new LinkMultiPicker(uiApp.ActiveUIDocument);
                picker.Filter = filter;
                picker.Prompt = $"拾取“管线”和被其贯穿的“构筑物”以生成套管和洞口，右键、空格或回车完成";

                switch (picker.Execute())
                {
                    case PickerResult.Finished:
                        // A pick is accepted when it has host elements or linked elements. Both
                        // host wraps and linked wraps are then collected.
                        if (picker.PickedData.HostElemWraps.Any() || picker.PickedData.LinkElements.Any())
                        {
                            _pickedElemWraps.AddRange(picker.PickedData.HostElemWraps);
                            _pickedElemWraps.AddRange(picker.PickedData.LinkElemWraps);
                            Repick = false;
                        }
                        else
                        {
                            Repick = true;
                        }
                        break;
                    case PickerResult.Cancelled:
                        Repick = false;
                        LoopNext = false;
                        Messenger.Default.Send(UiCommon.MessageToken.CancelToView);
                        break;
                    case PickerResult.Undoing:
                    case PickerResult.Redoing:
                        _ = BreakAndReloopAsync();
                        break;
                    default:
                        Repick = true;
                        break;
                }
            } while (Repick);
        }
        protected override void Commit(UIApplication uiApp, Transaction trans)
        {
            CmdAid aid = new(uiApp);
            // Detection is limited to the picked elements in the active view and inherits the
            // current RevitLink setting.
            DetectAgent agent = new()
            {
                Doc = aid.Doc,
                DetectRange = DetectRange.Selection,
                RevitLink = RevitLink,
                DetectView = aid.Doc.ActiveView
            };
            agent.SelectedElements.AddRange(_pickedElemWraps);

            // The rule is fetched again here. With IsCreateByRule off, this builds a new rule from
            // the current Model settings rather than reusing the one from picking.
            OpeningRule rule = GetOrCreateRule();

            OpeningResult result = new(aid.Doc, rule);
            // The agent gets exactly one rule paired with the result that receives its records.
            agent.Rules.Add(new Pair<IRule, IResult>(rule, result));

            ProgressManager.Create("正在分析", true, false);
            // Analysis starts without being awaited. AnalyzeWorkAsync closes the progress display
            // in its finally block, whether detection succeeded or not.
            Task analyzeTask = AnalyzeWorkAsync(agent);
            ProgressManager.Show();

            ExternalProgress? exProgress = null;
            int recordCount = result.Records.Count;
            // The separate progress window appears only for 9 or more records. For example, 8
            // records create openings without it, while 9 records show it with Maximum 9.
            if (recordCount >= 9)
            {
                exProgress = new ExternalProgress
                {
                    Title = "正在生成洞口...",
                    Maximum = recordCount
                };
                exProgress.Start(Workspace.RevitWindowHandle);
            }

            trans.SetName("生成套管和洞口");

            List<OpeningResultRecord> existRecords = new();

            try
            {
                foreach (IResultRecord rec in result.Records)
                {
                    // Only opening records are processed; other record types are skipped.
                    if (!(rec is OpeningResultRecord orr))
                        continue;

                    // A document without a registered GUID throws DocumentHasNoGuidException. The
                    // catch below logs it, shows it, and rethrows it.
                    if (!DocInfoManager.TryGetGuid(aid.Doc, out Guid docGuid))
                        throw new DocumentHasNoGuidException(aid.Doc);

                    OpeningCache cache = OpeningManager.GetCache(aid.Doc);
                    // An opening already cached for the same pair of elements is counted instead
                    // of being created a second time.
                    OpeningBody? body = cache.FindByHostAndPipe(orr.ElemWrap1, orr.ElemWrap2);
                    if (body != null)
                    {
                        existRecords.Add(orr);
                        continue;
                    }

                    CreateOpeningHandler.CreateOpening(orr);
                    if (exProgress != null)
                    {
                        try
                        {
                            exProgress.StepIt();
                        }
                        catch (Exception)
                        {
                            // If stepping the progress window fails, creation stops silently. The
                            // count of existing openings below is still reported.
                            break;
                        }
                        if (exProgress.CancellationTokenSource.IsCancellationRequested)
                        {
                            // On cancellation the method returns without the existing-openings
                            // message. Openings created so far stay in trans, and the caller
                            // decides what happens to it.
                            return;
                        }
                    }
                }

                int existCount = existRecords.Count;
                if (existCount > 0)
                {
                    _ = MessageBox.Show($"有 {existCount} 个结果条目的洞口已经存在。");
                }
            }
            catch (Exception ex)
            {
                string msg = $"生成洞口时发生异常：{ex.Message}";
                Logger.Error(msg);
                _ = MessageBox.Show(msg);
                // Rethrown after logging and showing it, so the caller sees the failure.
                throw;
            }
            finally
            {
                // Runs on every exit path, including the early return after cancellation.
                exProgress?.Dispose();
            }
        }

        /// <summary>
        /// Runs agent.Detect on the thread pool. The cancellation token is passed only when
        /// ProgressManager allows cancelling. Any exception, including cancellation, is logged and
        /// shown but not rethrown.
        /// </summary>
        private async Task AnalyzeWorkAsync(DetectAgent agent)
        {
            try
            {
                if (ProgressManager.CanCancel())
                    await Task.Run(() => agent.Detect(), ProgressManager.CancellationTokenSource.Token);
                else
                    await Task.Run(() => agent.Detect());
            }
            catch (Exception ex)
            {
                string msg = $"检查过滤中发生异常：{ex.Message}";
                Logger.Error(msg);
                _ = MessageBox.Show(msg);
            }
            finally
            {
                ProgressManager.Close();
            }
        }

        /// <summary>
        /// With IsCreateByRule on, the selected rule must be an OpeningRule; otherwise
        /// InvalidOperationException is thrown, and PickMulti shows it as a rule error. With
        /// IsCreateByRule off, a rule is built from the Model settings.
        /// </summary>
        private OpeningRule GetOrCreateRule()
        {
            if (IsCreateByRule)
            {
                if (!(CurrentRule is OpeningRule rule))
                    throw new InvalidOperationException("没有选择任何洞口规则，无法执行洞口检查。");
                return rule;
            }

            return Model.CreateRule();
        }

        /// <summary>
        /// Returns the family names configured for the given curve type, in config order; the list
        /// is newly built on each call.
        /// </summary>
        public IList<string> GetMepCurveFamilies(OpeningPipeType type)
        {
            IList<OpeningFamily> fams = OpeningConfig.GetFamilies(type);
            IList<string> names = new List<string>();
            names.AddRange(fams.Select(a => a.FamilyName));
            return names;
        }

        /// <summary>
        /// Rectangular and round ducts both draw from the Duct families, so the two lists always
        /// hold the same names.
        /// </summary>
        public IList<string> RectDuctFamilies => GetMepCurveFamilies(OpeningPipeType.Duct);
        public IList<string> RoundDuctFamilies => GetMepCurveFamilies(OpeningPipeType.Duct);
        public IList<string> PipeFamilies => GetMepCurveFamilies(OpeningPipeType.Pipe);
        public IList<string> CableTrayFamilies => GetMepCurveFamilies(OpeningPipeType.CableTray);
        public IList<string> ConduitFamilies => GetMepCurveFamilies(OpeningPipeType.Conduit);

        public string? GetDefaultFamilyName(OpeningSpecies species)
        {
            string? name = Model.GetDefaultFamilyName(species);
            return name;
        }

        public void SetDefaultFamilyName(OpeningSpecies species, string? familyName)
        {
            Model.SetDefaultFamilyName(species, familyName);
        }

        /// <summary>
        /// The comparison ignores case, so changing only a family name's letter case is ignored.
        /// Each family setter updates the model, saves the name, notifies, and resumes picking.
        /// </summary>
        public string? RectDuctFamilyName
        {
            get { return GetDefaultFamilyName(OpeningSpecies.RectDuct); }
            set
            {
                if (string.Equals(RectDuctFamilyName, value, StringComparison.OrdinalIgnoreCase))
                    return;
                SetDefaultFamilyName(OpeningSpecies.RectDuct, value);
                Workspace.GuiConfig.OpeningRectangularDuctFamily = value;
                this.RaisePropertyChanged();
                PickingTracker.ContinuePicking();
            }
        }
        public string? RoundDuctFamilyName
        {
            get { return GetDefaultFamilyName(OpeningSpecies.RoundDuct); }
            set
            {
                if (string.Equals(RoundDuctFamilyName, value, StringComparison.OrdinalIgnoreCase))
                    return;
                SetDefaultFamilyName(OpeningSpecies.RoundDuct, value);
                Workspace.GuiConfig.OpeningRoundDuctFamily = value;
                this.RaisePropertyChanged();
                PickingTracker.ContinuePicking();
            }
        }
        public string? PipeFamilyName
        {
            get { return GetDefaultFamilyName(OpeningSpecies.Pipe); }
            set
            {
                if (string.Equals(PipeFamilyName, value, StringComparison.OrdinalIgnoreCase))
                    return;
                SetDefaultFamilyName(OpeningSpecies.Pipe, value);
                Workspace.GuiConfig.OpeningPipeFamily = value;
                this.RaisePropertyChanged();
                PickingTracker.ContinuePicking();
            }
        }
        public string? CableTrayFamilyName
        {
            get { return GetDefaultFamilyName(OpeningSpecies.CableTray); }
            set
            {
                if (string.Equals(CableTrayFamilyName, value, StringComparison.OrdinalIgnoreCase))
                    return;
                SetDefaultFamilyName(OpeningSpecies.CableTray, value);
                Workspace.GuiConfig.OpeningCableTrayFamily = value;
                this.RaisePropertyChanged();
                PickingTracker.ContinuePicking();
            }
        }
        public string? ConduitFamilyName
        {
            get { return GetDefaultFamilyName(OpeningSpecies.Conduit); }
            set
            {
                if (string.Equals(ConduitFamilyName, value, StringComparison.OrdinalIgnoreCase))
                    return;
                SetDefaultFamilyName(OpeningSpecies.Conduit, value);
                Workspace.GuiConfig.OpeningConduitFamily = value;
                this.RaisePropertyChanged();
                PickingTracker.ContinuePicking();
            }
        }

        /// <summary>
        /// Returns an empty list when OpeningConfig has no matching family for the type and name.
        /// Otherwise it returns the symbol names of that family.
        /// </summary>
        public IList<string> GetFamilySymbols(OpeningPipeType pipeType, string? familyName)
        {
            IList<string> list = new List<string>();
            OpeningFamily? f = OpeningConfig.GetFamily(pipeType, familyName);

            if (f is null)
                return list;

            IList<string> names = OpeningConfig.GetSymbolNames(f);
            return names;
        }

        /// <summary>
        /// Each symbol list depends on the matching family property and is recomputed on every
        /// read.
        /// </summary>
        public IList<string> RectDuctSymbols => GetFamilySymbols(OpeningPipeType.Duct, RectDuctFamilyName);
        public IList<string> RoundDuctSymbols => GetFamilySymbols(OpeningPipeType.Duct, RoundDuctFamilyName);
        public IList<string> PipeSymbols => GetFamilySymbols(OpeningPipeType.Pipe, PipeFamilyName);
        public IList<string> CableTraySymbols => GetFamilySymbols(OpeningPipeType.CableTray, CableTrayFamilyName);
        public IList<string> ConduitSymbols => GetFamilySymbols(OpeningPipeType.Conduit, ConduitFamilyName);

        public string? GetSymbolName(OpeningSpecies species)
        {
            string? name = Model.GetDefaultSymbolName(species);
            return name;
        }

        public void SetSymbolName(OpeningSpecies species, string? symbolName)
        {
            Model.SetDefaultSymbolName(species, symbolName);
        }

        /// <summary>
        /// Symbol setters use the same case-insensitive guard as the family setters, but they do
        /// not resume picking.
        /// </summary>
        public string? RectDuctSymbolName
        {
            get { return GetSymbolName(OpeningSpecies.RectDuct); }
            set
            {
                if (string.Equals(RectDuctSymbolName, value, StringComparison.OrdinalIgnoreCase))
                    return;
                SetSymbolName(OpeningSpecies.RectDuct, value);
                Workspace.GuiConfig.OpeningRectangularDuctSymbol = value;
                this.RaisePropertyChanged();
            }
        }
        public string? RoundDuctSymbolName
        {
            get { return GetSymbolName(OpeningSpecies.RoundDuct); }
            set
            {
                if (string.Equals(RoundDuctSymbolName, value, StringComparison.OrdinalIgnoreCase))
                    return;
                SetSymbolName(OpeningSpecies.RoundDuct, value);
                Workspace.GuiConfig.OpeningRoundDuctSymbol = value;
                this.RaisePropertyChanged();
            }
        }
        public string? PipeSymbolName
        {
            get { return GetSymbolName(OpeningSpecies.Pipe); }
            set
            {
                if (string.Equals(PipeSymbolName, value, StringComparison.OrdinalIgnoreCase))
                    return;
                SetSymbolName(OpeningSpecies.Pipe, value);
                Workspace.GuiConfig.OpeningPipeSymbol = value;
                this.RaisePropertyChanged();
            }
        }
        public string? CableTraySymbolName
        {
            get { return GetSymbolName(OpeningSpecies.CableTray); }
            set
            {
                if (string.Equals(CableTraySymbolName, value, StringComparison.OrdinalIgnoreCase))
                    return;
                SetSymbolName(OpeningSpecies.CableTray, value);
                Workspace.GuiConfig.OpeningCableTraySymbol = value;
                this.RaisePropertyChanged();
            }
        }
        public string? ConduitSymbolName
        {
            get { return GetSymbolName(OpeningSpecies.Conduit); }
            set
            {
                if (string.Equals(ConduitSymbolName, value, StringComparison.OrdinalIgnoreCase))
                    return;
                SetSymbolName(OpeningSpecies.Conduit, value);
                Workspace.GuiConfig.OpeningConduitSymbol = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Ignores every message token.
        /// </summary>
        protected override void HandleMsg(UiCommon.MessageToken mt)
        {
        }

        protected override void HandleKeyUp(KeyEventArgs e)
        {
            // Every key is marked handled up front. Only L keeps that mark, toggling RevitLink;
            // all other keys are reset to unhandled so they pass on.
            e.Handled = true;
            switch (e.KeyData)
            {
                case Keys.L:
                    RevitLink = !RevitLink;
                    break;
                default:
                    e.Handled = false;
                    break;
            }
        }
    }
}
