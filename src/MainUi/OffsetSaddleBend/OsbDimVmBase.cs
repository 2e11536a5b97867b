/*
 * A view-model base for a two-stage picking command in Revit: it picks main MEP curves, then
 * obstacle elements in the host document or in linked documents, then commits. SingleLoop sets the
 * order: PickMain fills BatchElems, PickSlave fills ObstacleElemWraps, and TryCommit runs only
 * when both lists hold something. Init loads the height, distance, dimension mode, net-distance
 * mode, insulation usage and link-picking flag from Workspace.GuiConfig, and Reset writes them
 * back, with enums stored as their names. Keyboard shortcuts and a category dialog change the same
 * state while picking goes on.
 */
using Autodesk.Revit.UI;
using Common.Collections;
using MainUi.Properties;
using System.Collections.Generic;
using MepConnection;
using RevitCommon;
using System.Linq;
using Common;
using GalaSoft.MvvmLight.Messaging;

namespace MainUi.OffsetSaddleBend
{
    /// <summary>
    /// Subclasses inherit the picking loop and the persisted settings. Prompts, MainCategories,
    /// BatchElems and the Repick and LoopNext flags come from OsbVmBase.
    /// </summary>
    public abstract class OsbDimVmBase : OsbVmBase
    {
        private bool _isPickLink;
        private double _dist;
        /// <summary>
        /// NetDistance is only the value before Init runs, because Init overwrites it from the
        /// config and uses the same value as its fallback.
        /// </summary>
        private MepConnection.DimensionMode _mode = MepConnection.DimensionMode.NetDistance;
        private MepConnection.NetDistDimMode _netDistMode;
        private RevitCommon.InsulationUsage _insulationUsage;

        /// <summary>
        /// The prompt for the second picker in PickSlave, which runs only after whole link
        /// instances were chosen in the first pass.
        /// </summary>
        protected string PICK_SLAVE_LINK_PROMPT { get; } = "在链接文档中拾取“障碍物”，右键、空格或回车完成";
        protected OsbDimVmBase()
        {

        }

        protected override void Init()
        {
            base.Init();
            // Obstacles from an earlier session are dropped, so PickSlave starts from an empty
            // list.
            ObstacleElemWraps.Clear();
            this.Height = Workspace.GuiConfig.OsbDimDefaultHeight;
            this.Distance = Workspace.GuiConfig.OsbDimDefaultDist;

            // The stored text is turned back into an enum, with the second argument given as the
            // fallback value. Reset writes these strings with ToString, so the names must survive
            // that round trip.
            Mode = Workspace.GuiConfig.OsbDimMode.ToEnum<MepConnection.DimensionMode>(MepConnection.DimensionMode.NetDistance);
            InsulationUsage = Workspace.GuiConfig.OsbInsulationUsage.ToEnum<RevitCommon.InsulationUsage>(RevitCommon.InsulationUsage.WithInsulation);
            IfPickLink = Workspace.GuiConfig.OsbIfPickLink;
            NetDistMode = Workspace.GuiConfig.OsbNetDistMode.ToEnum<MepConnection.NetDistDimMode>(MepConnection.NetDistDimMode.FootPoint);
        }

        protected override void Reset()
        {
            base.Reset();
            // Persisting the current values here is what lets the next Init restore them.
            Workspace.GuiConfig.OsbDimDefaultHeight = this.Height;
            Workspace.GuiConfig.OsbDimDefaultDist = this.Distance;
            Workspace.GuiConfig.OsbDimMode = Mode.ToString();
            Workspace.GuiConfig.OsbInsulationUsage = InsulationUsage.ToString();
            Workspace.GuiConfig.OsbIfPickLink = IfPickLink;
            Workspace.GuiConfig.OsbNetDistMode = NetDistMode.ToString();
        }

        protected List<ElemWrap> ObstacleElemWraps { get; set; } = new List<ElemWrap>();

        /// <summary>
        /// ContinuePicking is called after every assignment, even when the value does not change.
        /// PickSlave reads IfPickLink each time it builds its filter, so the new value applies on
        /// the next picking pass.
        /// </summary>
        public bool IfPickLink { get => _isPickLink; set { Set(() => IfPickLink, ref _isPickLink, value); PickingTracker.ContinuePicking(); } }
        public double Distance { get => _dist; set { Set(() => Distance, ref _dist, value); } }
        public MepConnection.DimensionMode Mode { get => _mode; set { Set(() => Mode, ref _mode, value); } }
        /// <summary>
        /// These are the option lists for the net-distance and insulation choices. The selected
        /// values are held in NetDistMode and InsulationUsage.
        /// </summary>
        public MepConnection.NetDistDimMode[] NetDistModeItems { get;private set; } =new MepConnection.NetDistDimMode[] { 
            MepConnection.NetDistDimMode.Closest,
            MepConnection.NetDistDimMode.Horizontal,
            MepConnection.NetDistDimMode.FootPoint }; 
        public MepConnection.NetDistDimMode NetDistMode { get => _netDistMode; set { Set(() => NetDistMode, ref _netDistMode, value); } }
        public RevitCommon.InsulationUsage [] InsulationUsageItems { get; private set; } = new InsulationUsage[] { 
            InsulationUsage.WithInsulation, 
            InsulationUsage.WithoutInsulation 
        };
        public RevitCommon.InsulationUsage InsulationUsage { get => _insulationUsage; set { Set(() => InsulationUsage, ref _insulationUsage, value); } }
     
        /// <summary>
        /// ToList makes a copy for this instance, so edits made in CategorySetting do not alter
        /// CategorySettingWindow.ObstCategoryItems.
        /// </summary>
        protected List<string> ObstCatetories { get; } = CategorySettingWindow.ObstCategoryItems.ToList();

        protected override void SingleLoop(UIApplication uiApp)
        {
            TryPickMain(uiApp);
            // A cancelled or failed main pick leaves BatchElems empty, so obstacle picking and the
            // commit are both skipped.
            if (BatchElems.Any())
            {
                TryPickSlave(uiApp);

                // The commit needs both the main curves and at least one obstacle.
                if (BatchElems.Any() && ObstacleElemWraps.Any())
                {
                    TryCommit(uiApp);
                }
            }
        }

        protected override void PickMain(UIApplication uiApp)
        {
            // The batch is cleared on each call, so it holds only the curves from this pick.
            BatchElems.Clear();
            do
            {
                Repick = false;

                var filter = new SelectionFilter();
                // Pinned elements can never be picked as main curves.
                filter.Predicates.Add(x => !x.Pinned);
                filter.Predicates.Add(CategorySettingWindow.GetPredicate(MainCategories, false));
                var picker = new MultiPicker(uiApp.ActiveUIDocument)
                {
                    Filter = filter,
                    Prompt = PICK_MAIN_PROMPT
                };
                var result = picker.Execute();
                switch (result)
                {
                    case PickerResult.Finished:
                        // When Finished returns no host elements, the picker runs again instead of
                        // ending with an empty batch.
                        if (picker.PickedData.HostElements.Any())
                        {
                            this.Repick = false;
                            // Cast requires every picked host element to be an MEPCurve, and it
                            // throws on any other type.
                            this.BatchElems.AddRange(picker.PickedData.HostElements.Cast<Autodesk.Revit.DB.MEPCurve>());

                        }
                        else
                        {
                            this.Repick = true;
                        }
                        break;
                    case PickerResult.Cancelled:
                    case PickerResult.Failed:
                        // Cancel or failure notifies the view and clears LoopNext and Repick, so
                        // both this loop and the outer loop stop.
                        Messenger.Default.Send(UiCommon.MessageToken.CancelToView);
                        this.Repick = false;
                        this.LoopNext = false;
                        break;
                    case PickerResult.Continued:
                        this.Repick = true;
                        break;
                    case PickerResult.Undoing:
                    case PickerResult.Redoing:
                        // Undo and redo leave Repick false, so this loop exits and
                        // BreakAndReloopAsync takes over.
                        BreakAndReloopAsync();
                        break;
                }
            }
            while (Repick);
        }

        protected override void PickSlave(UIApplication uiApp)
        {
            Repick = false;
            ObstacleElemWraps.Clear();
            do
            {
                Repick = false;
                // AllowLinkInstance lets the first pass select a whole link instance. Its elements
                // are then picked in the second picker.
                var filter = new SelectionFilter { AllowLinkInstance = IfPickLink };
                var predicate = CategorySettingWindow.GetPredicate(ObstCatetories, true);

                // The picked curves are regrouped, and the IDs in their sequences are flattened
                // into one list. These host-document IDs are then excluded from the obstacles, so
                // a main curve cannot also count as an obstacle.
                var pickedIds = new MepRouteFinder().BfsRegroup(BatchElems, false).SelectMany(x => x.IdSequence).ToList();
                // Elements from linked documents skip the ID check. Their IDs belong to another
                // document and can match host IDs by chance.
                predicate = predicate.And(x => x.Document.IsLinked || !pickedIds.Contains(x.Id));

                filter.Predicates.Add(predicate);
                var picker = new MultiPicker(uiApp.ActiveUIDocument)
                {
                    Filter = filter,
                    Prompt = PICK_SLAVE_PROMPT
                };
                var result = picker.Execute();
                switch (result)
                {
                    // When nothing is picked and no link instance is chosen, Repick keeps its
                    // earlier value. That value is false from the start of each pass, so the loop
                    // ends with an empty list and SingleLoop skips the commit.
                    case PickerResult.Finished:
                        if (picker.PickedData.HostElemWraps.Any())
                        {
                            ObstacleElemWraps.AddRange(picker.PickedData.HostElemWraps);
                        }
                        if (picker.PickedData.LinkInstanceWraps.Any())
                        {
                            // The second picker is limited to the link instances chosen in the
                            // first pass.
                            filter.SetAllowedLinkIds(picker.PickedData.LinkInstanceIds);
                            var linkPicker = new MultiPicker(uiApp.ActiveUIDocument)
                            {
                                Filter = filter,
                                Prompt = PICK_SLAVE_LINK_PROMPT,
                                PickObjType = Autodesk.Revit.UI.Selection.ObjectType.LinkedElement
                            };
                            switch (linkPicker.Execute())
                            {
                                case PickerResult.Finished:
                                    ObstacleElemWraps.AddRange(linkPicker.PickedData.LinkElemWraps);
                                    // When neither host obstacles nor linked elements were
                                    // gathered, the whole pass runs again.
                                    if (ObstacleElemWraps.Any())
                                    {
                                        Repick = false;
                                    }
                                    else
                                    {
                                        Repick = true;
                                    }
                                    break;
                                case PickerResult.Cancelled:
                                case PickerResult.Failed:
                                    // Cancelling the linked pick ends both loops, the same as
                                    // cancelling the first pass.
                                    Repick = false;
                                    LoopNext = false;
                                    Messenger.Default.Send(UiCommon.MessageToken.CancelToView);
                                    break;
                                case PickerResult.Continued:
                                    Repick = true;
                                    break;
                                case PickerResult.Undoing:
                                case PickerResult.Redoing:
                                    BreakAndReloopAsync();
                                    break;
                            }
                        }
                        break;
                    case PickerResult.Cancelled:
                    case PickerResult.Failed:
                        Messenger.Default.Send(UiCommon.MessageToken.CancelToView);
                        Repick = false;
                        LoopNext = false;
                        break;
                    case PickerResult.Continued:
                        this.Repick = true;
                        break;
                    case PickerResult.Undoing:
                    case PickerResult.Redoing:
                        BreakAndReloopAsync();
                        break;
                }
            }
            while (Repick);
        }

        protected override void CategorySetting()
        {
            // The dialog starts from the current main and obstacle categories, so confirming
            // without edits keeps them as they are.
            var win = new CategorySettingWindow
            {
                DisplayObst = true,
                MainCategoryText = MAIN_CATEGORY_TEXT
            };

            win.SelectedMain.Clear();
            win.SelectedMain.AddRange(MainCategories);

            win.SelectedObst.Clear();
            win.SelectedObst.AddRange(ObstCatetories);

            var result = win.ShowDialog();
            // ShowDialog returns a nullable bool. Only true applies the selection, while false or
            // null leaves both lists untouched.
            if (result == true)
            {
                this.MainCategories.Clear();
                this.MainCategories.AddRange(win.SelectedMain);
                this.ObstCatetories.Clear();
                this.ObstCatetories.AddRange(win.SelectedObst);
                // PickMain and PickSlave build their predicates on each pass, so continuing the
                // pick makes the new categories apply at once.
                RevitCommon.PickingTracker.ContinuePicking();

            }
        }

        protected override void HandleKeyUp(System.Windows.Forms.KeyEventArgs e)
        {
            // The base handler runs first, and then L toggles link picking, E selects NetDistance
            // and Q selects Length.
            base.HandleKeyUp(e);
            switch (e.KeyData)
            {
                case System.Windows.Forms.Keys.L:
                    // Toggling goes through the IfPickLink setter, so it also calls
                    // ContinuePicking.
                    IfPickLink = !IfPickLink;
                    break;
                case System.Windows.Forms.Keys.E:
                    Mode = MepConnection.DimensionMode.NetDistance;
                    break;
                case System.Windows.Forms.Keys.Q:
                    Mode = MepConnection.DimensionMode.Length;
                    break;

            }
        }

    }
}
