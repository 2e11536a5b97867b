/*
 * View model for an interactive tool that rotates MEP duct and pipe accessories about an end
 * connector. The base class runs a loop in which each SingleLoop picks an unpinned accessory in
 * PickMain and, if one was picked, rotates it in Commit by Angle in the chosen direction. When the
 * main pick is aborted, PickMain runs the reference pick, which copies another accessory's angle
 * into Angle, and then resumes picking. The checkbox, direction and angle settings are loaded from
 * the shared GUI configuration and written back to it.
 */
#region Namespaces

using System;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Common;
using RevitCommon;
using UiCommon;
using WinForms = System.Windows.Forms;
using DoubleExtensions = RevitCommon.DoubleExtensions;

#endregion

namespace MainUi.RotateAccessary
{
    public sealed class RotateAccessaryViewModel : NaiveVmBase
    {
        #region Fields

        /// <summary>
        /// Base test for a pick target: an unpinned FamilyInstance that is an MEP accessory. It is
        /// combined with the discipline tests below.
        /// </summary>
        private Predicate<Element> isFreeAccessory;
        private Predicate<Element> isDuctAccessory;
        private Predicate<Element> isPipeAccessory;
        private bool ductAccessaryChecked;
        private bool pipeAccessaryChecked;
        private bool ifClockwise;
        private double angle;
        private double selectedAnglePreset;
        private ObservableCollection<double> anglePresetItems;

        #endregion

        #region Init & reset

        /// <summary>
        /// Loads the values saved in GuiConfig, overriding the defaults set in the constructor.
        /// Angle goes through its setter, so the stored value is normalised again.
        /// </summary>
        protected override void Init()
        {
            DuctAccessaryChecked = Workspace.GuiConfig.RotateAccessoryDuctChecked;
            PipeAccessaryChecked = Workspace.GuiConfig.RotateAccessoryPipeChecked;
            IfClockwise = Workspace.GuiConfig.RotateAccessoryIfClockwise;
            Angle = Workspace.GuiConfig.RotateAccessoryAngle;
        }

        /// <summary>
        /// Writes the current settings back to GuiConfig so the next session's Init restores them.
        /// </summary>
        protected override void Reset()
        {
            Workspace.GuiConfig.RotateAccessoryDuctChecked = DuctAccessaryChecked;
            Workspace.GuiConfig.RotateAccessoryPipeChecked = PipeAccessaryChecked;
            Workspace.GuiConfig.RotateAccessoryIfClockwise = IfClockwise;
            Workspace.GuiConfig.RotateAccessoryAngle = Angle;
        }

        #endregion

        #region Properties

        public bool DuctAccessaryChecked
        {
            get { return ductAccessaryChecked; }
            set
            {
                Set(() => DuctAccessaryChecked, ref ductAccessaryChecked, value);
                // Tells the running pick to continue so it can start again with the new filter.
                // PickMain rebuilds the filter from these flags each time it repicks, including
                // after a Continued result.
                PickingTracker.ContinuePicking();
            }
        }

        public bool PipeAccessaryChecked
        {
            get { return pipeAccessaryChecked; }
            set
            {
                Set(() => PipeAccessaryChecked, ref pipeAccessaryChecked, value);
                PickingTracker.ContinuePicking();
            }
        }

        public bool IfClockwise
        {
            get { return ifClockwise; }
            set { Set(() => IfClockwise, ref ifClockwise, value); }
        }

        public double Angle
        {
            get { return angle; }
            set
            {
                // Every assignment, whether typed in, taken from a preset or read from a
                // reference, is normalised by AngleUtils.ToCircular1 before it is stored. The
                // value is in radians.
                var newValue = AngleUtils.ToCircular1(value);
                Set(() => Angle, ref angle, newValue);
            }
        }

        public double SelectedAnglePreset
        {
            get { return selectedAnglePreset; }
            set { Set(() => SelectedAnglePreset, ref selectedAnglePreset, value); }
        }

        public ObservableCollection<double> AnglePresetItems
        {
            get { return anglePresetItems; }
            set { Set(() => AnglePresetItems, ref anglePresetItems, value); }
        }

        private FamilyInstance PickedAccessory { get; set; }

        #endregion

        #region AnglePresetChangedCmd 命令

        private RelayCommand anglePresetChangedCmd;

        public RelayCommand AnglePresetChangedCmd
            => anglePresetChangedCmd ?? (anglePresetChangedCmd = new RelayCommand(ExecuteAnglePresetChangedCmd));

        /// <summary>
        /// Copies the chosen preset into Angle, so it gets the same normalisation as any other
        /// input.
        /// </summary>
        private void ExecuteAnglePresetChangedCmd() => Angle = SelectedAnglePreset;

        #endregion

        #region Core

        /// <summary>
        /// Starts the pick-and-commit loop once the window's content has been drawn.
        /// </summary>
        protected override void ContentRendered() => RaiseLoopCmd.Execute(null);

        protected override void RaisePickRefer()
        {
            // Aborts the main pick so that PickMain's PickingAborted branch can run the reference
            // pick.
            PickingTracker.AbortPicking();
        }

        /// <summary>
        /// A reference pick is allowed only while the loop is in its main pick, and not while a
        /// reference pick or a commit is already running.
        /// </summary>
        protected override bool CanPickRefer() => IsLooping && IsPickingMain && !IsPickingRefer && !IsCommitting;

        #endregion

        #region Internal

        protected override void SingleLoop(UIApplication uiApp)
        {
            TryPickMain(uiApp);
            // A commit happens only when PickMain left an accessory in PickedAccessory. A
            // cancelled pick, or an undo or redo, leaves it null.
            if (PickedAccessory != null) TryCommit(uiApp);
        }

        protected override void PickMain(UIApplication uiApp)
        {
            // Cleared first, so a pick that ends without a selection cannot commit the previous
            // accessory again.
            PickedAccessory = null;
            do
            {
                Repick = false;

                var filter = new SelectionFilter();

                filter.Predicates.Add(isFreeAccessory);
                // An unchecked category passes null in place of its predicate. For example, with
                // only Duct checked, the second predicate is Or(isDuctAccessory, null).
                filter.Predicates.Add(PredicateExtensions.Or(
                    DuctAccessaryChecked ? isDuctAccessory : null, PipeAccessaryChecked ? isPipeAccessory : null));

                var picker = new SinglePicker(uiApp.ActiveUIDocument)
                {
                    Prompt = "拾取“附件”以调节其自旋角度(可按 R 拾取当前自旋角度)。",
                    Filter = filter
                };
                switch (picker.Execute())
                {
                    // A finished pick with no host element loops again instead of leaving
                    // PickedAccessory null.
                    case PickerResult.Finished:
                        if (picker.PickedData.HostElemWraps.Count > 0)
                            PickedAccessory = (FamilyInstance) (picker.PickedData.HostElemWraps[0].Elem);
                        else
                            Repick = true;
                        break;
                    case PickerResult.PickingAborted:
                        TryPickRefer(uiApp);
                        // Repick is set after TryPickRefer returns, so the main pick always
                        // resumes whatever the reference pick did with Repick.
                        Repick = true;
                        break;
                    case PickerResult.Continued:
                        Repick = true;
                        break;
                    case PickerResult.Undoing:
                    case PickerResult.Redoing:
                        // Repick stays false here, so the do-loop exits and the loop restarts
                        // asynchronously.
                        BreakAndReloopAsync();
                        break;
                    default:
                        // Any other result, such as a cancel, stops the loop and asks the view to
                        // close.
                        LoopNext = false;
                        Messenger.Default.Send(MessageToken.CancelToView);
                        break;
                }
            } while (Repick);
        }

        protected override void PickRefer(UIApplication uiApp)
        {
            var filter = new SelectionFilter();
            filter.Predicates.Add(isFreeAccessory);
            // Either discipline may serve as a reference, whatever the checkboxes say.
            filter.Predicates.Add(PredicateExtensions.Or(isDuctAccessory, isPipeAccessory));

            var picker = new SinglePicker(uiApp.ActiveUIDocument) {Filter = filter};
            switch (picker.Execute())
            {
                case PickerResult.Finished:
                    if (picker.PickedData.AllElemWraps.Count > 0)
                        ReadAngleFromReference(picker.PickedData.AllElemWraps[0]);
                    break;
                case PickerResult.Undoing:
                case PickerResult.Redoing:
                    BreakAndReloopAsync();
                    break;
                default:
                    Repick = false;
                    break;
            }
        }

        protected override void Commit(UIApplication uiApp, Transaction trans)
        {
            // Non-accessory elements are skipped and the transaction is left unchanged. The
            // transaction name reflects whether the accessory is mechanical or plumbing.
            if (PickedAccessory.IsMepAccessory())
            {
                if (PickedAccessory.IsOfMechanical()) trans.SetName("旋转风管附件");
                else if (PickedAccessory.IsOfPlumbing()) trans.SetName("旋转管道附件");

                var connectors = PickedAccessory.GetConnectors(ConnectorType.End);
                // An accessory without end connectors is not rotated.
                if (connectors.Count > 0)
                {
                    // Uses the same ordering as ReadAngleFromReference, so the connector that a
                    // read angle describes is the one rotated here.
                    var accessoryConnector = MepAdjustment.AccessoryRotation.OrderConnectors(connectors).First();
                    var act = new MepAdjustment.AccessoryRotation(accessoryConnector, Angle, IfClockwise);
                    act.Execute();
                }
            }
        }

        private void ReadAngleFromReference(ElemWrap refer)
        {
            // A linked element's connector is measured through the link instance's total
            // transform. A host element passes null.
            var transform = refer.IsLinked ? refer.LinkInstanceWrap.TotalTransform : null;
            if (refer.Elem is FamilyInstance e)
            {
                var connectors = e.GetConnectors(ConnectorType.End);
                if (connectors.Count > 0)
                {
                    var connector = MepAdjustment.AccessoryRotation.OrderConnectors(connectors).First();
                    // The angle is computed for the current direction, so the same geometry gives
                    // a different value after the direction is toggled. It is stored through the
                    // Angle setter and is therefore normalised.
                    Angle = MepAdjustment.AccessoryRotation.CalcAngle(connector, transform, IfClockwise);
                }
            }
        }

        protected override void HandleKeyUp(WinForms.KeyEventArgs e)
        {
            // Marked handled up front; only the A, C and R keys keep it set.
            e.Handled = true;
            switch (e.KeyData)
            {
                case WinForms.Keys.A: IfClockwise = false; break;
                case WinForms.Keys.C: IfClockwise = true; break;
                case WinForms.Keys.R: RaisePickReferCmd.Execute(null); break;
                default:
                    e.Handled = false;
                    break;
            }
        }

        protected override void HandleMsg(MessageToken mt)
        {
            switch (mt)
            {
                case MessageToken.OkToViewModel:
                    break;
            }
        }

        #endregion

        #region Constructors

        public RotateAccessaryViewModel()
        {
            // Pinned accessories are excluded, so they can neither be rotated nor used as a
            // reference.
            isFreeAccessory = a => a is FamilyInstance && a.IsMepAccessory() && !a.Pinned;
            isDuctAccessory = a => a.IsOfMechanical();
            isPipeAccessory = a => a.IsOfPlumbing();

            ductAccessaryChecked = true;
            pipeAccessaryChecked = true;
            ifClockwise = true;
            // Angles are held in radians. The default of 45° is about 0.785 rad, matching one of
            // the presets.
            angle = DoubleExtensions.UnitDegToRad(45.0);
            selectedAnglePreset = DoubleExtensions.UnitDegToRad(45.0);
            // Presets run from 0° to 90° in 15° steps, giving 7 entries, all converted to radians.
            anglePresetItems = new ObservableCollection<double>
            {
                0.0,
                DoubleExtensions.UnitDegToRad(15.0),
                DoubleExtensions.UnitDegToRad(30.0),
                DoubleExtensions.UnitDegToRad(45.0),
                DoubleExtensions.UnitDegToRad(60.0),
                DoubleExtensions.UnitDegToRad(75.0),
                DoubleExtensions.UnitDegToRad(90.0)
            };
        }

        #endregion
    }
}
