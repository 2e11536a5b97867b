/*
 * Drives the horizontal MEP alignment window, which offers top, center or bottom alignment,
 * insulation handling, and a reference level with an offset. Its choices are restored from and
 * written back to Workspace.GuiConfig. Init depends on the static levels that
 * AlignHorizontalCmd.Execute stores, so that command must run first. The target height comes from
 * a reference pick (PickRefer, then PickReferFinished) or, in Auto mode, from a curve chosen at
 * commit. Commit splits the curves into connected routes, takes one horizontal curve per route,
 * and moves it vertically so its chosen edge or center sits at level elevation plus Offset.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using Common.Collections;
using GalaSoft.MvvmLight;
using MepConnection;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using RevitCommon;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using Wintellect.PowerCollections;

namespace MainUi.AlignMepCurve {
    public sealed class AlignHorizontalViewModel : AlignMepVmBase {
        #region Constructor
        /// <summary>
        /// Fixes the options the window offers; Loaded later replaces the selected values with the
        /// saved settings.
        /// </summary>
        public AlignHorizontalViewModel() : base() {
            this.alignmentItems = new ObservableCollection<AlignHor>() {
                AlignHor.Top,
                AlignHor.Center,
                AlignHor.Bottom,
            };
            this.insulationUsageItemsSource = new ObservableCollection<InsulationUsage> {
                InsulationUsage.WithInsulation,
                InsulationUsage.WithoutInsulation,
            };
            // Only a starting value; a reference pick or Auto mode at commit overwrites it.
            this.offset = DEFAULT_OFFSET;
        }
        #endregion

        protected override string PICK_MULTI_PROMPT {
            get { return "拾取“水平管线”以进行批量对齐(可按R键拾取“参照管线”)，右键、空格或回车完成"; }
        }

        protected override string PICK_REFER_ELEM_PROMPT {
            get { return "拾取构件，以作为标高参照"; }
        }

        protected override string PICK_REFER_POINT_PROMPT {
            get { return "拾取构件上的点，以作为标高参照"; }
        }

        protected override void Init() {
            this.Reset();

            // Level preference is the active view's generating level if still valid. Otherwise it
            // is the last-used level, if valid and present in this list (matched by
            // SameElemComparer). Failing both, it is the first, lowest-sorted level.
            this.LevelsItemsSource.AddRange(AlignHorizontalCmd.LevelsInDoc);
            if (AlignHorizontalCmd.ViewGenLevel != null
                && AlignHorizontalCmd.ViewGenLevel.IsValidObject) {
                this.SelectedReferLevel = AlignHorizontalCmd.ViewGenLevel;
            } else if (this.LastLevel != null
                       && this.LastLevel.IsValidObject
                       && this.LevelsItemsSource.Contains(this.LastLevel, SameElemComparer.Default)) {
                this.SelectedReferLevel = this.LastLevel;
            } else {
                this.SelectedReferLevel = this.LevelsItemsSource.FirstOrDefault();
            }
        }

        #region Property
        private ObservableCollection<AlignHor> alignmentItems;
        public ObservableCollection<AlignHor> AlignmentItems {
            get { return this.alignmentItems; }
            private set { this.alignmentItems = value; }
        }

        private AlignHor alignment;
        public AlignHor Alignment {
            get { return this.alignment; }
            set {
                if (this.alignment != value) {
                    // The setting is persisted before Set, and only on a real change, so
                    // re-selecting the current value writes nothing and raises no notification.
                    Workspace.GuiConfig.AlignMepAlignHor = value.ToString();
                    this.Set(() => this.Alignment, ref this.alignment, value);
                }
            }
        }

        private ObservableCollection<InsulationUsage> insulationUsageItemsSource;
        public ObservableCollection<InsulationUsage> InsulationUsageItemsSource {
            get { return this.insulationUsageItemsSource; }
            private set { this.insulationUsageItemsSource = value; }
        }

        private InsulationUsage selectedInsulationUsage;
        public InsulationUsage SelectedInsulationUsage {
            get { return this.selectedInsulationUsage; }
            set {
                if (this.selectedInsulationUsage != value) {
                    Workspace.GuiConfig.AlignMepInsulationUsage = value.ToString();
                    this.Set(() => this.SelectedInsulationUsage, ref this.selectedInsulationUsage, value);
                }
            }
        }

        private double offset;
        public double Offset {
            get { return this.offset; }
            // Offset is not persisted. It is measured from SelectedReferLevel's elevation, and
            // Commit adds the two to get the absolute target height.
            set { this.Set(() => this.Offset, ref this.offset, value); }
        }
        #endregion

        protected override void Loaded() {
            base.Loaded();

            // Saved strings are matched ordinally. Any unrecognised value falls back to RefLevel,
            // Center and WithInsulation respectively.
            if (Workspace.GuiConfig.AlignMepHorAlignMethod.OrdinalEquals(AlignmentMethod.Auto.ToString())) {
                this.AlignMethod = AlignmentMethod.Auto;
            } else {
                this.AlignMethod = AlignmentMethod.RefLevel;
            }

            if (Workspace.GuiConfig.AlignMepAlignHor.OrdinalEquals(AlignHor.Bottom.ToString())) {
                this.Alignment = AlignHor.Bottom;
            } else if (Workspace.GuiConfig.AlignMepAlignHor.OrdinalEquals(AlignHor.Top.ToString())) {
                this.Alignment = AlignHor.Top;
            } else {
                this.Alignment = AlignHor.Center;
            }

            if (Workspace.GuiConfig.AlignMepInsulationUsage.OrdinalEquals(InsulationUsage.WithoutInsulation.ToString())) {
                this.SelectedInsulationUsage = InsulationUsage.WithoutInsulation;
            } else {
                this.SelectedInsulationUsage = InsulationUsage.WithInsulation;
            }
        }

        #region 拾取参照
        protected override void PickRefer(UIApplication uiApp) {
            try {
                // Messaging stays unregistered while the picker owns input and is re-registered in
                // the finally block, even if picking throws.
                this.UnregMsg();

                CmdAid cmdAid = new CmdAid(uiApp);
                do {
                    this.Repick = false;
                    // A new picker is generated on every pass from the window's current pick
                    // settings, so a Continued result prompts again with those settings.
                    ElemPickerBase picker = AlignHorizontalCmd.WindowEntry._PickReferSetting.GenPicker();
                    picker.Prompt = PICK_REFER_ELEM_PROMPT;
                    switch (picker.Execute()) {
                        case PickerResult.Finished:
                            // Host and linked picks go to the same handler. A finish with neither
                            // leaves the level and offset unchanged.
                            if (picker.PickedData.HostElements.Any()) {
                                this.PickReferFinished(picker);
                            } else if (picker.PickedData.LinkElements.Any()) {
                                this.PickReferFinished(picker);
                            }
                            break;

                        case PickerResult.Continued:
                            this.Repick = true;
                            break;

                        case PickerResult.Undoing:
                        case PickerResult.Redoing:
                            // Undo or redo is handed to BreakAndReloopAsync without setting
                            // Repick, so this loop exits.
                            this.BreakAndReloopAsync();
                            break;

                        default:
                            break;
                    }
                } while (this.Repick);
            } finally {
                this.RegMsg();
            }
        }
        #endregion

        #region Multi Element Selection

        protected override SelectionFilter GenMultiFilter() {
            SelectionFilter result = base.GenMultiFilter();
            // AllowHorizontal is appended to the base predicates, so the multi-pick accepts only
            // elements that pass it as well.
            result.Predicates.Add(this.AllowHorizontal);
            return result;
        }

        protected override MultiPicker GenMultiPicker(UIDocument uiDoc, SelectionFilter filter) {
            MultiPicker result = new MultiPicker(uiDoc);
            result.Filter = filter;
            result.Prompt = this.PICK_MULTI_PROMPT;
            return result;
        }
        #endregion

        protected override void PickReferFinished(ElemPickerBase picker) {
            if (picker.PickedData.AllElemWraps.Any()) {
                // The picker's Tag carries the settings control it was generated from. PickMethod
                // chooses between measuring the whole element and measuring the exact picked
                // point.
                PickReferSettingControl setting = picker.Tag as PickReferSettingControl;
                if (setting.PickMethod.OrdinalEquals(PickReferSettingControl.PICK_OBJECT)) {
                    AlignHor horAlign = AlignHor.Center;
                    ElemWrap elemWrap = picker.PickedData.AllElemWraps.First();
                    // For a regular MEP curve, the level becomes the curve's own reference level
                    // and the offset is measured at the chosen edge or center. An unrecognised
                    // position setting keeps Center.
                    if (elemWrap.Elem.IsRegularMep()) {
                        // 管道/风管/电缆桥架
                        if (setting.HorMepPickPosition.OrdinalEquals(PickReferSettingControl.HOR_SAME_AS_ALIGN)) {
                            horAlign = this.Alignment;
                        } else if (setting.HorMepPickPosition.OrdinalEquals(PickReferSettingControl.HOR_MEP_CENTER)) {
                            horAlign = AlignHor.Center;
                        } else if (setting.HorMepPickPosition.OrdinalEquals(PickReferSettingControl.HOR_MEP_TOP)) {
                            horAlign = AlignHor.Top;
                        } else if (setting.HorMepPickPosition.OrdinalEquals(PickReferSettingControl.HOR_MEP_BOTTOM)) {
                            horAlign = AlignHor.Bottom;
                        }

                        this.SelectedReferLevel = (elemWrap.Elem as MEPCurve).ReferenceLevel;
                        this.Offset = AlignMepUiUtil.GetHorizontalReferOffset(elemWrap,
                                                                              this.SelectedReferLevel,
                                                                              horAlign,
                                                                              this.SelectedInsulationUsage);
                    } else {
                        // 结构构件
                        if (setting.HorStruPickPosition.OrdinalEquals(PickReferSettingControl.HOR_STR_TOP)) {
                            horAlign = AlignHor.Top;
                        } else if (setting.HorStruPickPosition.OrdinalEquals(PickReferSettingControl.HOR_STR_BOTTOM)) {
                            horAlign = AlignHor.Bottom;
                        }

                        // Along BasisZ, First is the lowest point and Second the highest, as the
                        // Top and Bottom branches use them. Example: a top at Z 12.5 over a level
                        // at 10.0 gives Offset 2.5. With Center, the level still switches to the
                        // element's first reference level but Offset stays as it was.
                        Pair<XYZ, XYZ> extremPoints = elemWrap.GetUnionSolid(false).ClosestFarthestPoints(XYZ.BasisZ, 100);
                        this.SelectedReferLevel = elemWrap.Elem.GetReferLevels().FirstOrDefault();
                        if (horAlign == AlignHor.Top) {
                            this.Offset = extremPoints.Second.Z - this.SelectedReferLevel.Elevation;
                        } else
                        if (horAlign == AlignHor.Bottom) {
                            this.Offset = extremPoints.First.Z - this.SelectedReferLevel.Elevation;
                        }
                    }
                } else if (setting.PickMethod.OrdinalEquals(PickReferSettingControl.PICK_POINT_ON_ELEMENT)
                           && picker.PickedData.References.Any()) {
                    Reference reference = picker.PickedData.References.FirstOrDefault();
                    // A point pick keeps the current level and only measures the point's height
                    // above it. Example: point Z 9.2 with level elevation 8.0 gives Offset 1.2.
                    this.Offset = reference.GlobalPoint.Z - this.SelectedReferLevel.Elevation;
                }
            }
        }



        protected override void Commit(UIApplication uiApp, Transaction trans) {
            CmdAid cmdAid = new CmdAid(uiApp);

            IEnumerable<MEPCurve> pinnedElems = null;
            IEnumerable<MEPCurve> unpinnedElems = null;

            ObjElems.AssertNotNullOrEmpty("ObjElems");

            List<MEPCurve> curves = this.ObjElems.ToList();

            // 计算参照
            if (this.AlignMethod == AlignmentMethod.Auto) {
                // In Auto mode, the reference comes from the selected curves themselves. The
                // chosen curve's level and its edge or center offset replace whatever the window
                // showed.
                MEPCurve referCurve = AlignMepUiUtil.GetHorizontalReferElement(curves, this.Alignment,
                                                                       this.SelectedInsulationUsage);
                ElemWrap elemWrap = new ElemWrap(referCurve);
                this.SelectedReferLevel = referCurve.ReferenceLevel;
                this.Offset = AlignMepUiUtil.GetHorizontalReferOffset(elemWrap,
                                                                      this.SelectedReferLevel,
                                                                      this.Alignment,
                                                                      this.SelectedInsulationUsage);
            }

            // 拆分锁定监视
            pinnedElems = curves.RemovePinned();
            unpinnedElems = curves.Cast<MEPCurve>().Except(pinnedElems, SameElemComparer.Default).Cast<MEPCurve>();

            // 拆分链路
            MepRouteFinder routeFinder = new MepRouteFinder();
            // BfsRegroup splits the elements into routes by connection. Each route then adds
            // exactly one curve, chosen by GetUniqueHorizontal from its regular MEP elements.
            List<MepNetworkRoute> routes = routeFinder.BfsRegroup(pinnedElems, true);

            List<MEPCurve> horizontalCurves = new List<MEPCurve>();
            foreach (MepNetworkRoute route in routes) {
                horizontalCurves.Add(AlignMepUiUtil.GetUniqueHorizontal(route.ElementSequence.Where(elem => elem.IsRegularMep()).Cast<MEPCurve>(),
                                                                        this.SelectedInsulationUsage,
                                                                        this.Alignment));
            }

            // The undo name counts one curve per route, including pinned curves that are skipped
            // below.
            trans.SetName($"横管对齐 *{horizontalCurves.Count}");

            // 核心算法
            foreach (MEPCurve curve in horizontalCurves) {
                // The midpoint's Z serves as the curve's centerline height, and alignZ is the
                // absolute target height.
                double curveZ = curve.Midpoint().Z;
                double alignZ = this.SelectedReferLevel.Elevation + this.Offset;
                XYZ movement;
                // Worked example: level 10.0 plus Offset 3.0 gives alignZ 13.0. For a curve
                // centered at 11.5 with half-height 0.5, Center moves it 1.5, Top moves it 1.0
                // (center 12.5, top 13.0), and Bottom moves it 2.0 (center 13.5, bottom 13.0).
                switch (this.Alignment) {
                    case AlignHor.Center:
                        movement = new XYZ(0.0, 0.0, alignZ - curveZ);
                        break;

                    case AlignHor.Top:
                        // For Top, the center must end half a height below the target. The
                        // half-height includes insulation only when SelectedInsulationUsage asks
                        // for it.
                        movement = new XYZ(0.0, 0.0, alignZ - curveZ - AlignMepUiUtil.GetHorizontalHalfHeight(curve, this.SelectedInsulationUsage));
                        break;

                    case AlignHor.Bottom:
                        movement = new XYZ(0.0, 0.0, alignZ - curveZ + AlignMepUiUtil.GetHorizontalHalfHeight(curve, this.SelectedInsulationUsage));
                        break;

                    default:
                        // Only the three alignment values are handled; any other value throws and
                        // aborts the commit.
                        throw new InvalidOperationException();
                }

                // Pinned curves still count toward the total but are never moved.
                if (!curve.Pinned) {
                    ElementTransformUtils.MoveElement(curve.Document, curve.Id, movement);
                }
            }
        }

        protected override void HandleKeyUp(KeyEventArgs e) {
            // The base handler runs first. G, T and B then switch the alignment and mark the key
            // handled; other keys pass through untouched.
            base.HandleKeyUp(e);

            switch (e.KeyData) {
                case Keys.G:
                    e.Handled = true;
                    this.Alignment = AlignHor.Center;
                    break;

                case Keys.T:
                    e.Handled = true;
                    this.Alignment = AlignHor.Top;
                    break;

                case Keys.B:
                    e.Handled = true;
                    this.Alignment = AlignHor.Bottom;
                    break;

                default:
                    break;
            }
        }
    }
}
