/*
 * Moves picked ducts, pipes, cable trays and conduits so they sit at set distances from a
 * reference element, or from a face or line picked on it, in Revit. Each loop cycle clears the
 * picked curves and all reference state, then calls TryPickMulti. PickMulti builds the curve
 * filter and handles each picker result, and its paused result hands over to reference picking,
 * which is served by PickRefer and fills refWrap and maxPlanarFace. If curves were collected,
 * Commit calls PrepareParams to build a center plane pair (innerRefPlaneTuple) and an outer face
 * pair (outerRefPlaneTuple). GetTargetOrigin then picks one pair by spacing method, and the curves
 * are split by side and passed to MultiSpacing. Most setters write the value back to
 * Workspace.GuiConfig, and several restart a pick in progress so the new settings take effect.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Common;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using MepAdjustment;
using MepAdjustment.Spacing;
using MepConnection;
using RevitCommon;
using Wintellect.PowerCollections;
using Element = Autodesk.Revit.DB.Element;
using Line = Autodesk.Revit.DB.Line;
using View = Autodesk.Revit.DB.View;
using System;
using UiCommon;

namespace MainUi.MepCurveSpacing
{
    /// <summary>
    ///     用于管线调距
    /// </summary>
    public sealed class MepCurveSpacingViewModel : NaiveVmBase
    {
        /// <summary>
        /// Prompt for curve picking; it names the R key, which HandleKeyUp maps to
        /// RaisePickReferCmd whenever no reference pick is running.
        /// </summary>
        public const string PICK_MULTI_PROMPT = "拾取需要调整间距的管线(可按R键拾取“基准面”)，右键、空格或回车完成";
        /// <summary>
        /// Used by both element branches of GetRefPicker (LinkElemPicker and SinglePicker), that is
        /// whenever IfPickGeometry is false.
        /// </summary>
        public const string PICK_REFER_ELEM_PROMPT = "拾取“构件”作为基准面以调整管线间距";
        /// <summary>
        /// Used only by the PointOnElementPicker branch of GetRefPicker, chosen when IfPickGeometry
        /// is true.
        /// </summary>
        public const string PICK_REFER_GEOMETRY_PROMPT = "拾取“构件上的面”作为基准面以调整管线间距";

        #region 过滤条件

        /// <summary>
        ///     过滤风管的谓词
        /// </summary>
        public Predicate<Element> PRED_DUCT { get; private set; } = a => a is Duct;

        /// <summary>
        ///     过滤管道的谓词
        /// </summary>
        public Predicate<Element> PRED_PIPE { get; private set; } = a => a is Pipe;

        /// <summary>
        ///     过滤线槽的谓词
        /// </summary>
        public Predicate<Element> PRED_CABLE_TRAY { get; private set; } = a => a is CableTray;

        /// <summary>
        ///     过滤电气管的谓词
        /// </summary>
        public Predicate<Element> PRED_CONDUIT { get; private set; } = a => a is Conduit;

        /// <summary>
        ///     过滤墙的谓词
        /// </summary>
        public Predicate<Element> PRED_WALL { get; private set; } =
            new Predicate<Element>(ElementPredicates.IsNotCurtainWall).And(ElementPredicates.IsStraightWall);

        /// <summary>
        ///     过滤结构框架的谓词
        /// </summary>
        public Predicate<Element> PRED_FRAMING { get; private set; } = ElementPredicates.IsStructuralFraming;

        /// <summary>
        ///     过滤柱的谓词
        /// </summary>
        public Predicate<Element> PRED_COLUMN { get; private set; } = ElementPredicates.IsColumn;

        /// <summary>
        ///     过滤天花板的谓词
        /// </summary>
        public Predicate<Element> PRED_CEILING { get; private set; } = ElementPredicates.IsCeiling;

        /// <summary>
        ///     过滤楼板的谓词
        /// </summary>
        public Predicate<Element> PRED_FLOOR { get; private set; } = ElementPredicates.IsFloorOrSlabEdge;

        /// <summary>
        ///     过滤屋顶的谓词
        /// </summary>
        public Predicate<Element> PRED_ROOF { get; private set; } = ElementPredicates.IsRoof;

        #endregion

        #region 属性 - 管线调距选项

        /// <summary>
        ///     调距方向
        /// </summary>
        public SpacingOrient SpacingOrient
        {
            get => _spacingOrient;
            // Not persisted and not loaded by Init; HandleKeyUp sets it with H and V, and it is
            // read only at commit time by the front-normal helpers and RequestPostCatHandlePoint.
            set => Set(() => SpacingOrient, ref _spacingOrient, value);
        }

        /// <summary>
        ///     风管
        /// </summary>
        public bool DuctChecked
        {
            get => _ductChecked;
            set
            {
                // Set stores the flag and notifies the view, then the matching MepCategories bit
                // is set or cleared so the bit follows the flag.
                Set(() => DuctChecked, ref _ductChecked, value);
                if (value)
                {
                    MepCategories |= MepCategory.Duct;
                }
                else
                {
                    MepCategories &= ~MepCategory.Duct;
                }

                // Asks for the pick to restart so the new flag applies; PickMulti rebuilds its
                // SelectionFilter from these four flags on every pass. The CanCategoriesChanged
                // override below allows a change only while looping, multi-picking and not
                // committing.
                CategoriesChangedCmd.Execute(null);
            }
        }

        /// <summary>
        ///     管道
        /// </summary>
        public bool PipeChecked
        {
            get => _pipeChecked;
            set
            {
                // Same pattern as DuctChecked, for the Pipe bit.
                Set(() => PipeChecked, ref _pipeChecked, value);
                if (value)
                {
                    MepCategories |= MepCategory.Pipe;
                }
                else
                {
                    MepCategories &= ~MepCategory.Pipe;
                }
                CategoriesChangedCmd.Execute(null);
            }
        }

        /// <summary>
        ///     桥架
        /// </summary>
        public bool CableTrayChecked
        {
            get => _cableTrayChecked;
            set
            {
                // Same pattern as DuctChecked, for the CableTray bit.
                Set(() => CableTrayChecked, ref _cableTrayChecked, value);
                if (value)
                {
                    MepCategories |= MepCategory.CableTray;
                }
                else
                {
                    MepCategories &= ~MepCategory.CableTray;
                }
                CategoriesChangedCmd.Execute(null);
            }
        }

        /// <summary>
        ///     电气管
        /// </summary>
        public bool ConduitChecked
        {
            get => _conduitChecked;
            set
            {
                // Same pattern as DuctChecked, for the Conduit bit.
                Set(() => ConduitChecked, ref _conduitChecked, value);

                if (value)
                {
                    MepCategories |= MepCategory.Conduit;
                }
                else
                {
                    MepCategories &= ~MepCategory.Conduit;
                }

                CategoriesChangedCmd.Execute(null);
            }
        }

        /// <summary>
        ///     风管、桥架的调距方式
        /// </summary>
        public SpacingMethod DuctCableTrayMethod
        {
            get => _ductCableTrayMethod;
            set
            {
                // Clamps to the two methods offered: Center stays Center and any other value,
                // SameAs included, becomes Exterior, so GetSpacingMethods can resolve a SameAs
                // reference method to a concrete method.
                _ductCableTrayMethod = value == SpacingMethod.Center ? SpacingMethod.Center : SpacingMethod.Exterior;
                RaisePropertyChanged(() => DuctCableTrayMethod);
                // The clamped value is stored, and Init reads it back through
                // GuiConfigUtils.ToEnum with Exterior as the default argument.
                Workspace.GuiConfig.MepSpacingDuctCableTrayMethod = _ductCableTrayMethod.ToString();
            }
        }

        /// <summary>
        ///     管道、电气管的调距方式
        /// </summary>
        public SpacingMethod PipeConduitMethod
        {
            get => _pipeConduitMethod;
            set
            {
                // Opposite fallback to DuctCableTrayMethod: only Exterior is kept, and every other
                // value, SameAs included, becomes Center.
                _pipeConduitMethod = value == SpacingMethod.Exterior ? SpacingMethod.Exterior : SpacingMethod.Center;
                RaisePropertyChanged(() => PipeConduitMethod);
                Workspace.GuiConfig.MepSpacingPipeConduitMethod = _pipeConduitMethod.ToString();
            }
        }

        /// <summary>
        ///     调整方式选项
        /// </summary>
        public List<SpacingMethod> SpacingMethodItems
        {
            get
            {
                // Built anew on each read; it lists exactly the two values that the method setters
                // keep unchanged.
                return new List<SpacingMethod> {SpacingMethod.Center, SpacingMethod.Exterior};
            }
        }

        /// <summary>
        ///     第一个管道的位置
        /// </summary>
        public double FirstDistance
        {
            get => _firstDistance;
            set
            {
                Set(() => FirstDistance, ref _firstDistance, value);
                // Same unit as the UnitMmToFt presets; Commit uses it as the first offset only
                // when IfConsistantDistance is false.
                Workspace.GuiConfig.MepSpacingFirstDistance = value;
            }
        }

        /// <summary>
        ///     第一个管道位置的选项
        /// </summary>
        public double SelectedFirstDistItem
        {
            get => _selectedFirstDistItem;
            // Transient selection: FirstDistPresetChanged copies it into FirstDistance and then
            // sets it back to 0.
            set => Set(() => SelectedFirstDistItem, ref _selectedFirstDistItem, value);
        }

        /// <summary>
        ///     第一个管道处的预设值
        /// </summary>
        public ObservableCollection<double> FirstDistPresets
        {
            get => _firstDistPresets;
            set => Set(() => FirstDistPresets, ref _firstDistPresets, value);
        }

        /// <summary>
        ///     间距选项
        /// </summary>
        public double SelectedSpacingDistItem
        {
            get => _selectedSpacingDistItem;
            set => Set(() => SelectedSpacingDistItem, ref _selectedSpacingDistItem, value);
        }

        /// <summary>
        ///     间距
        /// </summary>
        public ObservableCollection<double> SpacingDistPresets
        {
            get => _spacingDistPresets;
            set => Set(() => SpacingDistPresets, ref _spacingDistPresets, value);
        }

        /// <summary>
        ///     是否为等距
        /// </summary>
        public bool IfConsistantDistance
        {
            get => _ifConsistantDistance;
            set
            {
                Set(() => IfConsistantDistance, ref _ifConsistantDistance, value);
                // Chooses in Commit whether the first curve's offset is SpacingDistance (true) or
                // FirstDistance (false).
                Workspace.GuiConfig.MepSpacingIfConsistantDistance = value;
            }
        }

        /// <summary>
        ///     间距
        /// </summary>
        public double SpacingDistance
        {
            get => _spacingDistance;
            set
            {
                Set(() => SpacingDistance, ref _spacingDistance, value);
                // Passed to MultiSpacing as the spacing argument in every case. It is also the
                // first offset when IfConsistantDistance is true.
                Workspace.GuiConfig.MepSpacingDistance = value;
            }
        }

        /// <summary>
        ///     被拾取的管线
        /// </summary>
        private readonly List<MEPCurve> _pickedMeps = new List<MEPCurve>();

        #endregion

        #region 属性 - 引用选项

        /// <summary>
        ///     管线尺寸是否考虑保温
        /// </summary>
        public List<InsulationUsage> InsulationUsageItems
        {
            get
            {
                // Built anew on each read, with one entry for each way of sizing the reference
                // solid.
                return new List<InsulationUsage> {InsulationUsage.WithInsulation, InsulationUsage.WithoutInsulation};
            }
        }

        /// <summary>
        ///     管线尺寸是否考虑保温
        /// </summary>
        public InsulationUsage InsulationUsage
        {
            get => _insulationUsage;
            set
            {
                Set(() => InsulationUsage, ref _insulationUsage, value);
                // Controls which solid RequestPostCatHandlePanel and RequestPostCatHandleCurve
                // measure, and which SizeType PrepareParams uses for a fallback reference.
                // MultiSpacing receives it as well.
                Workspace.GuiConfig.MepSpacingInsulationUsage = value.ToString();
            }
        }

        /// <summary>
        ///     基于几何面取点
        /// </summary>
        public bool IfPickGeometry
        {
            get => _ifPickGeometry;
            set
            {
                // The old value is captured before Set, so the restart below happens only on a
                // real change and not when Init or a key press writes the same value.
                var oldValue = _ifPickGeometry;
                Set(() => IfPickGeometry, ref _ifPickGeometry, value);
                Workspace.GuiConfig.MepSpacingIfReferGeometry = value;

                if (oldValue != value && IsPickingRefer)
                {
                    // PickRefer builds a new picker from IfPickGeometry on every pass of its loop,
                    // so restarting the current pick is what swaps between the face/line picker
                    // and the element pickers.
                    PickingTracker.ContinuePicking();
                }
            }
        }

        /// <summary>
        ///     风管
        /// </summary>
        public bool ReferDuctChecked
        {
            get => _referDuctChecked;
            set
            {
                Set(() => ReferDuctChecked, ref _referDuctChecked, value);
                Workspace.GuiConfig.MepSpacingReferDuctChecked = value;
                // ReferCategoriesChangedCmd is an MVVM Light RelayCommand, so Execute only runs
                // ReferCategoriesChanged when CanReferCategoriesChanged holds. Outside a reference
                // pick the toggle just waits for the next GetRefPicker call.
                ReferCategoriesChangedCmd.Execute(null);
            }
        }

        /// <summary>
        ///     管道
        /// </summary>
        public bool ReferPipeChecked
        {
            get => _referPipeChecked;
            set
            {
                Set(() => ReferPipeChecked, ref _referPipeChecked, value);
                // Set has already stored the flag before the restart, so a rebuilt picker sees the
                // new value even though the config write follows.
                ReferCategoriesChangedCmd.Execute(null);
                Workspace.GuiConfig.MepSpacingReferPipeChecked = value;
            }
        }

        /// <summary>
        ///     桥架
        /// </summary>
        public bool ReferCableTrayChecked
        {
            get => _referCableTrayChecked;
            set
            {
                Set(() => ReferCableTrayChecked, ref _referCableTrayChecked, value);
                Workspace.GuiConfig.MepSpacingReferCableTrayChecked = value;
                ReferCategoriesChangedCmd.Execute(null);
            }
        }

        /// <summary>
        ///     电气管
        /// </summary>
        public bool ReferConduitChecked
        {
            get => _referConduitChecked;
            set
            {
                Set(() => ReferConduitChecked, ref _referConduitChecked, value);
                Workspace.GuiConfig.MepSpacingReferConduitChecked = value;
                ReferCategoriesChangedCmd.Execute(null);
            }
        }

        /// <summary>
        ///     风管、桥架
        /// </summary>
        public SpacingMethod ReferDcutCableTrayMethod
        {
            get => _referDcutCableTrayMethod;
            set
            {
                // Not clamped: SameAs is kept here and is resolved only at commit time by
                // GetSpacingMethods, against DuctCableTrayMethod.
                Set(() => ReferDcutCableTrayMethod, ref _referDcutCableTrayMethod, value);
                Workspace.GuiConfig.MepSpacingReferDuctCableTrayMethod = value.ToString();
                ReferCategoriesChangedCmd.Execute(null);
            }
        }

        /// <summary>
        ///     管道、电气管
        /// </summary>
        public SpacingMethod ReferPipeConduitMethod
        {
            get => _referPipeConduitMethod;
            set
            {
                Set(() => ReferPipeConduitMethod, ref _referPipeConduitMethod, value);
                Workspace.GuiConfig.MepSpacingReferPipeConduitMethod = value.ToString();
                ReferCategoriesChangedCmd.Execute(null);
            }
        }

        /// <summary>
        ///     机电构件的调距方式选项
        /// </summary>
        public List<SpacingMethod> ReferMepMethodItems
        {
            get
            {
                // SameAs is offered only for MEP references; ReferBuildingMethodItems has no such
                // entry.
                return new List<SpacingMethod> {SpacingMethod.SameAs, SpacingMethod.Center, SpacingMethod.Exterior};
            }
        }

        /// <summary>
        ///     墙
        /// </summary>
        public bool ReferWallChecked
        {
            get => _referWallChecked;
            set
            {
                Set(() => ReferWallChecked, ref _referWallChecked, value);
                Workspace.GuiConfig.MepSpacingReferWallChecked = value;
                ReferCategoriesChangedCmd.Execute(null);
            }
        }

        /// <summary>
        ///     结构框架
        /// </summary>
        public bool ReferStructrualFramingChecked
        {
            get => _referStructrualFramingChecked;
            set
            {
                Set(() => ReferStructrualFramingChecked, ref _referStructrualFramingChecked, value);
                Workspace.GuiConfig.MepSpacingReferStructFramingChecked = value;
                ReferCategoriesChangedCmd.Execute(null);
            }
        }

        /// <summary>
        ///     拾取的参照几何对象（面或线）
        /// </summary>
        private GeometryObject maxPlanarFace;

        /// <summary>
        ///     结构柱
        /// </summary>
        public bool ReferColumnChecked
        {
            get => _referColumnChecked;
            set
            {
                Set(() => ReferColumnChecked, ref _referColumnChecked, value);
                Workspace.GuiConfig.MepSpacingReferColumnChecked = value;
                ReferCategoriesChangedCmd.Execute(null);
            }
        }

        /// <summary>
        ///     结构楼板
        /// </summary>
        public bool ReferFloorChecked
        {
            get => _referFloorChecked;
            set
            {
                Set(() => ReferFloorChecked, ref _referFloorChecked, value);
                Workspace.GuiConfig.MepSpacingReferFloorChecked = value;
                ReferCategoriesChangedCmd.Execute(null);
            }
        }

        /// <summary>
        ///     天花板
        /// </summary>
        public bool ReferCeilingChecked
        {
            get => _referCeilingChecked;
            set
            {
                Set(() => ReferCeilingChecked, ref _referCeilingChecked, value);
                Workspace.GuiConfig.MepSpacingReferCeilingChecked = value;
                ReferCategoriesChangedCmd.Execute(null);
            }
        }

        /// <summary>
        ///     屋顶
        /// </summary>
        public bool ReferRoofChecked
        {
            get => _referRoofChecked;
            set
            {
                Set(() => ReferRoofChecked, ref _referRoofChecked, value);
                Workspace.GuiConfig.MepSpacingReferRoofChecked = value;
                ReferCategoriesChangedCmd.Execute(null);
            }
        }

        /// <summary>
        ///     建筑构件的调距方式
        /// </summary>
        public SpacingMethod ReferBuildingMethod
        {
            get => _referBuildingMethod;
            set
            {
                // Same clamp as DuctCableTrayMethod, so the field holds only Center or Exterior
                // and GetTargetOrigin's building branch gets a concrete method.
                _referBuildingMethod = value == SpacingMethod.Center ? SpacingMethod.Center : SpacingMethod.Exterior;
                Workspace.GuiConfig.MepSpacingReferBuildingMethod = _referBuildingMethod.ToString();
            }
        }

        /// <summary>
        ///     建筑构件的调距方式选项
        /// </summary>
        public List<SpacingMethod> ReferBuildingMethodItems
        {
            get
            {
                return new List<SpacingMethod> {SpacingMethod.Center, SpacingMethod.Exterior};
            }
        }

        /// <summary>
        ///     关联图元是否对拾取选项生效
        /// </summary>
        public bool AllowLink
        {
            get => _allowLink;
            set
            {
                // The equality check wraps the whole body, so writing the current value neither
                // persists it nor restarts a pick. For example, Init writing a stored false over
                // the field's default false does nothing.
                if (_allowLink != value)
                {
                    Set(() => AllowLink, ref _allowLink, value);
                    Workspace.GuiConfig.MepSpacingAllowLink = value;
                    if (IsPickingRefer)
                    {
                        // GetRefPicker reads AllowLink to choose between LinkElemPicker and
                        // SinglePicker and to configure the face picker and filter, so a running
                        // reference pick is restarted to use the new value.
                        PickingTracker.ContinuePicking();
                    }
                }
            }
        }
        #endregion

        #region 命令

        /// <summary>
        ///     更改预设值后
        /// </summary>
        public RelayCommand FirstDistPresetChangedCmd
        {
            // Created lazily on the first read and reused afterwards.
            get { return _firstDistPresetChangedCmd ?? (_firstDistPresetChangedCmd = new RelayCommand(FirstDistPresetChanged)); }
        }

        private void FirstDistPresetChanged()
        {
            // Going through the FirstDistance setter also persists the value. Resetting the
            // selection to 0 makes the same preset, chosen again, a change for Set.
            FirstDistance = SelectedFirstDistItem;
            SelectedFirstDistItem = 0;
        }

        /// <summary>
        ///     更改预设值后
        /// </summary>
        public RelayCommand SpacingDistPresetChangedCmd
        {
            get { return _spacingDistPresetChangedCmd ?? (_spacingDistPresetChangedCmd = new RelayCommand(SpacingDistPresetChanged)); }
        }

        private void SpacingDistPresetChanged()
        {
            // Same flow as FirstDistPresetChanged, this time writing SpacingDistance and its
            // config entry.
            SpacingDistance = SelectedSpacingDistItem;
            SelectedSpacingDistItem = 0;
        }

        /// <summary>
        ///     切换机电类别筛选后
        /// </summary>
        public RelayCommand ReferCategoriesChangedCmd
        {
            // Created once, with CanReferCategoriesChanged as its can-execute guard.
            get { return _referCategoriesChangedCmd ?? (_referCategoriesChangedCmd = new RelayCommand(ReferCategoriesChanged, CanReferCategoriesChanged)); }
        }

        private void ReferCategoriesChanged()
        {
            // Restarts the current reference pick so that PickRefer rebuilds the picker from the
            // reference flags.
            PickingTracker.ContinuePicking();
        }

        private bool CanReferCategoriesChanged()
        {
            // True only during a live loop, outside Commit and while a reference pick is running.
            return IsLooping && !IsCommitting && IsPickingRefer;
        }

        #endregion

        #region 方法

        /// <inheritdoc />
        protected override void Init()
        {
            // Each assignment goes through its property setter, so values are clamped and written
            // back to GuiConfig, and the reference toggles execute ReferCategoriesChangedCmd,
            // which its guard blocks unless a reference pick is running. The four curve-category
            // flags are not loaded here and keep their field defaults.
            DuctCableTrayMethod = GuiConfigUtils.ToEnum<SpacingMethod>(Workspace.GuiConfig.MepSpacingDuctCableTrayMethod, SpacingMethod.Exterior, null);
            PipeConduitMethod = GuiConfigUtils.ToEnum<SpacingMethod>(Workspace.GuiConfig.MepSpacingPipeConduitMethod, SpacingMethod.Center, null);
            FirstDistance = Workspace.GuiConfig.MepSpacingFirstDistance;
            SpacingDistance = Workspace.GuiConfig.MepSpacingDistance;
            IfConsistantDistance = Workspace.GuiConfig.MepSpacingIfConsistantDistance;
            InsulationUsage = GuiConfigUtils.ToEnum<InsulationUsage>(Workspace.GuiConfig.MepSpacingInsulationUsage, InsulationUsage.WithInsulation, null);
            // The setter compares against the old value, so a stored value equal to the field
            // default causes no restart.
            IfPickGeometry = Workspace.GuiConfig.MepSpacingIfReferGeometry;
            ReferDuctChecked = Workspace.GuiConfig.MepSpacingReferDuctChecked;
            ReferPipeChecked = Workspace.GuiConfig.MepSpacingReferPipeChecked;
            ReferCableTrayChecked = Workspace.GuiConfig.MepSpacingReferCableTrayChecked;
            ReferConduitChecked = Workspace.GuiConfig.MepSpacingReferConduitChecked;
            ReferDcutCableTrayMethod = GuiConfigUtils.ToEnum<SpacingMethod>(Workspace.GuiConfig.MepSpacingReferDuctCableTrayMethod, SpacingMethod.SameAs, null);
            ReferPipeConduitMethod = GuiConfigUtils.ToEnum<SpacingMethod>(Workspace.GuiConfig.MepSpacingReferPipeConduitMethod, SpacingMethod.SameAs, null);
            ReferWallChecked = Workspace.GuiConfig.MepSpacingReferWallChecked;
            ReferStructrualFramingChecked = Workspace.GuiConfig.MepSpacingReferStructFramingChecked;
            ReferColumnChecked = Workspace.GuiConfig.MepSpacingReferColumnChecked;
            ReferFloorChecked = Workspace.GuiConfig.MepSpacingReferFloorChecked;
            ReferCeilingChecked = Workspace.GuiConfig.MepSpacingReferCeilingChecked;
            ReferRoofChecked = Workspace.GuiConfig.MepSpacingReferRoofChecked;
            ReferBuildingMethod = GuiConfigUtils.ToEnum<SpacingMethod>(Workspace.GuiConfig.MepSpacingReferBuildingMethod, SpacingMethod.Exterior, null);
            AllowLink = Workspace.GuiConfig.MepSpacingAllowLink;
        }

        /// <inheritdoc />
        protected override void Reset()
        {
        }

        /// <inheritdoc />
        protected override void ContentRendered()
        {
            // The picking loop is raised only after the window content has rendered.
            RaiseLoopCmd.Execute(null);
        }

        /// <inheritdoc />
        protected override void SingleLoop(UIApplication uiApp)
        {
            // Each cycle starts with no reference: the picked curves, both plane pairs, the
            // reference element and the picked face or line are cleared. A reference chosen in one
            // cycle therefore never carries into the next, and PrepareParams falls back to one of
            // the picked curves when none is picked.
            _pickedMeps.Clear();
            innerRefPlaneTuple = null;
            outerRefPlaneTuple = null;
            refWrap = null;
            maxPlanarFace = null;
            TryPickMulti(uiApp);

            // Only the Finished branch of PickMulti adds curves, so a cancelled or failed pick
            // leaves the list empty and skips the commit.
            if (_pickedMeps.Count > 0)
            {
                TryCommit(uiApp);
                MainUi.Detection.DetectAuto.RaiseIdling();
            }
        }

        /// <inheritdoc />
        protected override void PickMulti(UIApplication uiApp)
        {
            do
            {
                // Reset at the top of each pass, so only the switch below decides whether the loop
                // runs again.
                Repick = false;
                // Rebuilt on every pass, so category toggles made while a pick is restarted apply
                // to the next pick; a cleared flag keeps that curve type out of AllowTypes.
                var filter = new SelectionFilter();
                if (DuctChecked)
                {
                    filter.AllowTypes.Add(typeof(Duct));
                }

                if (PipeChecked)
                {
                    filter.AllowTypes.Add(typeof(Pipe));
                }

                if (CableTrayChecked)
                {
                    filter.AllowTypes.Add(typeof(CableTray));
                }

                if (ConduitChecked)
                {
                    filter.AllowTypes.Add(typeof(Conduit));
                }

                // The current reference element is excluded so it cannot also be picked as a curve
                // to move; Commit drops it again by Id.
                if (refWrap != null)
                {
                    filter.ExcludingElementIds.Add(refWrap.Id);
                }

                var multiPicker = new MultiPicker(uiApp.ActiveUIDocument)
                {
                    Filter = filter,
                    Prompt = PICK_MULTI_PROMPT
                };
                var result = multiPicker.Execute();
                switch (result)
                {
                    case PickerResult.Finished:
                        // CollectPickedData sets Repick when the finished pick held no elements,
                        // so an empty finish reopens the picker instead of ending the loop.
                        CollectPickedData(multiPicker);
                        break;
                    case PickerResult.Cancelled:
                    case PickerResult.Failed:
                        Repick = false;
                        // Clearing LoopNext ends the outer loop, and CancelToView is sent to the
                        // view through the MVVM Light messenger.
                        LoopNext = false;
                        Messenger.Default.Send(MessageToken.CancelToView);
                        break;
                    case PickerResult.Continued:
                        // Continued is handled by picking again, with a filter rebuilt from the
                        // current flags.
                        Repick = true;
                        break;
                    case PickerResult.MultiPickingPaused:
                        // RaisePickRefer pauses multi-picking to reach this branch. After the
                        // reference pick, Repick returns to curve picking, and the rebuilt filter
                        // now excludes refWrap.
                        TryPickRefer(uiApp);
                        Repick = true;
                        break;
                    case PickerResult.Undoing:
                    case PickerResult.Redoing:
                        // Repick is still false here, so this loop ends and BreakAndReloopAsync
                        // takes over.
                        BreakAndReloopAsync();
                        break;
                    default:
                        // Any other result is shown by name in a dialog; the loop then ends
                        // because Repick is still false.
                        TaskDialog.Show("未知操作", result.ToString());
                        break;
                }
            } while (Repick);
        }

        private void CollectPickedData(MultiPicker multiPicker)
        {
            // Emptiness is judged by HostElemWraps while the curves come from HostElements. The
            // cast to MEPCurve holds because AllowTypes lists only Duct, Pipe, CableTray and
            // Conduit, which all derive from MEPCurve.
            if (multiPicker.PickedData.HostElemWraps.Count > 0)
            {
                _pickedMeps.AddRange(multiPicker.PickedData.HostElements.Cast<MEPCurve>());
            }
            else
            {
                Repick = true;
            }
        }

        /// <inheritdoc />
        protected override void RaisePickRefer()
        {
            // Reference picking is not started here: multi-picking is paused, and PickMulti's
            // MultiPickingPaused branch calls TryPickRefer.
            PickingTracker.PauseMultiPicking();
        }

        /// <inheritdoc />
        protected override bool CanPickRefer()
        {
            // Allowed only while the curve picker is live and no reference pick or commit is
            // running, so R cannot start a reference pick inside another.
            return IsLooping && IsPickingMulti && !IsPickingRefer && !IsCommitting;
        }

        /// <inheritdoc />
        protected override void CategoriesChanged()
        {
            // A restart is enough, because PickMulti rebuilds its filter from the category flags
            // on each pass.
            PickingTracker.ContinuePicking();
        }

        /// <inheritdoc />
        protected override bool CanCategoriesChanged()
        {
            // Category changes restart nothing during a commit or outside multi-picking.
            return !IsCommitting && IsLooping && IsPickingMulti;
        }

        /// <inheritdoc />
        protected override void PickRefer(UIApplication uiApp)
        {
            do
            {
                Repick = false;
                // GetRefPicker reads the reference toggles, IfPickGeometry and AllowLink fresh on
                // each pass, so a restart after any of them changes uses the new settings.
                ElemPickerBase refPicker = GetRefPicker(uiApp.ActiveUIDocument);
                switch (refPicker.Execute())
                {
                    case PickerResult.Finished:
                        // Only the face/line picker yields geometry. The element pickers go
                        // through CollectRefElem, which also clears any face or line from an
                        // earlier reference pick.
                        if (refPicker is PointOnElementPicker p)
                        {
                            CollectRefs(p.PickedData, uiApp.ActiveUIDocument.ActiveGraphicalView);
                        }
                        else
                        {
                            CollectRefElem(refPicker.PickedData, uiApp.ActiveUIDocument.ActiveGraphicalView);
                        }

                        break;
                    case PickerResult.Cancelled:
                    case PickerResult.Failed:
                        Repick = false;
                        // A cancelled reference pick keeps LoopNext true, unlike a cancelled curve
                        // pick, so control returns to curve picking through PickMulti's Repick
                        // instead of leaving the loop.
                        LoopNext = true;
                        break;
                    case PickerResult.Continued:
                        Repick = true;
                        break;
                    case PickerResult.Undoing:
                    case PickerResult.Redoing:
                        // With Repick false this loop ends and BreakAndReloopAsync handles the
                        // undo or redo; any unlisted result also ends the loop.
                        BreakAndReloopAsync();
                        break;
                }
            } while (Repick);
        }

        #region 筛选器
        /// <summary>
        /// Builds one of three pickers from the reference settings: PointOnElementPicker when
        /// IfPickGeometry is on, else LinkElemPicker when AllowLink is on, else SinglePicker. All
        /// three use the same element predicate pred, while the SelectionFilter is attached only to
        /// SinglePicker.
        /// </summary>
        private ElemPickerBase GetRefPicker(UIDocument uiDoc, params ElementId[] linkInstIds)
        {
            // Starts from a predicate that rejects everything and ORs in each checked category, so
            // with every reference toggle off nothing can be picked. With only walls and floors
            // checked, the result is false OR PRED_WALL OR PRED_FLOOR.
            var pred = (Predicate<Element>)(a => false);
            if (ReferDuctChecked)
            {
                pred = pred.Or(PRED_DUCT);
            }

            if (ReferPipeChecked)
            {
                pred = pred.Or(PRED_PIPE);
            }

            if (ReferCableTrayChecked)
            {
                pred = pred.Or(PRED_CABLE_TRAY);
            }

            if (ReferConduitChecked)
            {
                pred = pred.Or(PRED_CONDUIT);
            }

            if (ReferWallChecked)
            {
                // PRED_WALL admits only walls that pass both IsNotCurtainWall and IsStraightWall.
                pred = pred.Or(PRED_WALL);
            }

            if (ReferStructrualFramingChecked)
            {
                pred = pred.Or(PRED_FRAMING);
            }

            if (ReferColumnChecked)
            {
                pred = pred.Or(PRED_COLUMN);
            }

            if (ReferFloorChecked)
            {
                pred = pred.Or(PRED_FLOOR);
            }

            if (ReferCeilingChecked)
            {
                pred = pred.Or(PRED_CEILING);
            }

            if (ReferRoofChecked)
            {
                pred = pred.Or(PRED_ROOF);
            }

            var selectionFilter = new SelectionFilter {AllowLinkInstance = AllowLink};
            selectionFilter.Predicates.Add(pred);
            var v = uiDoc.ActiveGraphicalView;
            // The face/line picker also takes AllowLink directly, so linked geometry follows the
            // same switch as the element pickers.
            if (IfPickGeometry)
            {
                var geometryPicker = new PointOnElementPicker(uiDoc)
                {
                    Prompt = PICK_REFER_GEOMETRY_PROMPT,
                    AllowLink = AllowLink
                };
                // In 3D views a face must be horizontal or vertical (Is3DRefGeo); in other views
                // it must be perpendicular to the view (IsProRefGeo).
                if (v is View3D view3D)
                {
                    geometryPicker.RefWrapPredicates.Add(refWrap => Is3DRefGeo(refWrap, view3D));
                }
                else
                {
                    geometryPicker.RefWrapPredicates.Add(refWrap => IsProRefGeo(refWrap, v));
                }

                geometryPicker.ElemPredicates.Add(pred);
                return geometryPicker;
            }
            else
            {
                // Without face picking, linked elements are reachable only through LinkElemPicker,
                // which gets pred directly instead of the SelectionFilter.
                if (AllowLink)
                {
                    var linkElemPicker = new LinkElemPicker(uiDoc)
                    {
                        Prompt = PICK_REFER_ELEM_PROMPT
                    };
                    linkElemPicker.ElemPredicates.Add(pred);
                    return linkElemPicker;
                }
                else
                {
                    var singlePicker = new SinglePicker(uiDoc)
                    {
                        Prompt = PICK_REFER_ELEM_PROMPT,
                        Filter = selectionFilter
                    };
                    return singlePicker;
                }
            }
        }

        /// <summary>
        /// 三维视图下，参照线取模型线，或参照面取竖直或水平的模型面（该模型面一定是平面）。
        /// </summary>
        /// <param name="refWrap"></param>
        /// <param name="view3D"></param>
        /// <returns></returns>
        private static bool Is3DRefGeo(RefWrap refWrap, View3D view3D)
        {
            // Surface references are checked against the world Z axis, independent of the view's
            // orientation.
            if (refWrap.ElemRefType == ElementReferenceType.REFERENCE_TYPE_SURFACE)
            {
                // A surface qualifies if any of its planar faces has a normal perpendicular to Z
                // (a vertical face such as a wall side) or parallel to Z (a horizontal face such
                // as a slab top). A sloped face with normal (0, 0.6, 0.8) is rejected.
                return refWrap.GeometryObjects.Any(a => a is PlanarFace p &&
                    (p.FaceNormal.IsPerpendicularTo(XYZ.BasisZ) || p.FaceNormal.IsParallelTo(XYZ.BasisZ)));
            }

            // Linear references pass only when at least one of their geometry objects is a
            // straight Line, so arc edges are refused.
            if (refWrap.ElemRefType == ElementReferenceType.REFERENCE_TYPE_LINEAR)
            {
                return refWrap.GeometryObjects.Any(a => a is Line);
            }


            // Every other reference type is refused.
            return false;
        }

        /// <summary>
        /// 如果是非三维视图，拾取线取模型线，拾取面取垂直于视图平面的模型面
        /// </summary>
        /// <param name="refWrap"></param>
        /// <param name="view"></param>
        /// <returns></returns>
        private static bool IsProRefGeo(RefWrap refWrap, View view)
        {
            // In 2D views the face must be seen edge-on.
            if (refWrap.ElemRefType == ElementReferenceType.REFERENCE_TYPE_SURFACE)
            {
                // In a plan view with ViewDirection (0,0,1), a wall face with normal (1,0,0)
                // passes (dot product 0), while a floor top with normal (0,0,1) fails.
                return refWrap.GeometryObjects.Any(a => a is PlanarFace p &&
                                                        p.FaceNormal.IsPerpendicularTo(view.ViewDirection));
            }

            if (refWrap.ElemRefType == ElementReferenceType.REFERENCE_TYPE_LINEAR)
            {
                // As in Is3DRefGeo, only straight Line geometry makes a linear reference
                // acceptable.
                return refWrap.GeometryObjects.Any(a => a is Line l);
            }


            return false;
        }

        #endregion

        private void CollectRefs(PickedGeometryData pickedGeomData, View view)
        {
            // An empty pick is an error here, not a repick.
            if (pickedGeomData.RefWraps.Count <= 0)
            {
                var message = nameof(pickedGeomData.RefWraps);
                throw new PickedDataEmptyException(message);
            }

            // Only the first reference of the pick is used.
            var refWrap = pickedGeomData.RefWraps[0];
            var elemWrap = refWrap.ElemWrap;
            elemWrap.AssertNotNull(nameof(elemWrap));
            if (refWrap.ElemRefType == ElementReferenceType.REFERENCE_TYPE_SURFACE)
            {
                // Only planar faces count. A reference with none leaves maxPlanarFace as it was
                // (null after SingleLoop's reset), and the pick is then handled as an element
                // reference.
                var maybeFaces = refWrap.GeometryObjects.Where(a => a is PlanarFace).Cast<PlanarFace>();
                if (maybeFaces.Any())
                {
                    if (view is View3D)
                    {
                        Plane horiPlane = PlaneRevit.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero);
                        // OrderBy is stable, so this ordering by tilt from the horizontal plane
                        // only breaks ties left by the sort below.
                        maybeFaces = maybeFaces.OrderBy(p => System.Math.Abs(p.FaceNormal.AngleFromPlane(horiPlane)), DoubleComparer.DefaultRough);
                    }
                    else
                    {
                        // In 2D views, faces not seen edge-on are dropped, matching IsProRefGeo.
                        maybeFaces = maybeFaces.Where(p => p.FaceNormal.IsPerpendicularTo(view.ViewDirection));
                    }

                    // Among the remaining faces, the smallest angle between the normal and +X
                    // wins, then the larger area, both compared with the rough tolerance. Normals
                    // (1,0,0) and (-1,0,0) give angles 0 and π, so the +X face is chosen. If the
                    // 2D filter left no face, FirstOrDefault gives null.
                    maxPlanarFace = maybeFaces.OrderBy(p => p.FaceNormal.AngleTo(XYZ.BasisX), DoubleComparer.DefaultRough)
                                              .ThenByDescending(p => p.Area, DoubleComparer.DefaultRough).FirstOrDefault();
                }
            }
            else if (refWrap.ElemRefType == ElementReferenceType.REFERENCE_TYPE_LINEAR)
            {
                var lines = refWrap.GeometryObjects.Where(a => a is Line).Cast<Line>();
                if (lines.Any())
                {
                    // For an edge reference, the first straight Line becomes the reference
                    // geometry.
                    maxPlanarFace = lines.First();
                }
            }

            // The element is recorded whatever geometry was found, so the next PickMulti pass
            // excludes it and PrepareParams has an element to measure.
            this.refWrap = elemWrap;
        }

        private void CollectRefElem(PickedData pickedData, View view)
        {
            if (pickedData.AllElemWraps.Count > 0)
            {
                refWrap = pickedData.AllElemWraps[0];
                // Clears the face or line so that geometry from an earlier reference pick in the
                // same cycle is not paired with a different element.
                maxPlanarFace = null;
            }
            else
            {
                // An element pick that returned no elements is an error, not a repick.
                throw new PickedDataEmptyException();
            }
        }

        /// <inheritdoc />
        protected override void Commit(UIApplication uiApp, Transaction trans)
        {
            // Nothing to move; no planes are computed.
            if (_pickedMeps.Count <= 0)
            {
                return;
            }

            // Must run first: it fills refWrap when none was picked and sets the plane pairs that
            // GetTargetOrigin returns.
            PrepareParams(uiApp);
            RPair<Plane, Plane> targetOrigin = GetTargetOrigin();
            // Every pair built by the helpers has First's normal along the chosen front direction
            // and Second facing the opposite way, so First's normal defines the positive side.
            var targetNml = targetOrigin.First.Normal;
            // The dividing plane passes halfway between the two origins. For an outer pair with
            // faces at z=10 and z=12 and normal +Z, it sits at z=11, so curves above and below the
            // reference fall on different sides.
            var checkNml = PlaneRevit.CreateByNormalAndOrigin(targetNml, (targetOrigin.First.Origin + targetOrigin.Second.Origin) / 2);
            // dist is the first curve's offset; with equal spacing it equals SpacingDistance.
            var dist = IfConsistantDistance ? SpacingDistance : FirstDistance;

            trans.SetName("调整管线间距");
            // The reference itself is dropped, and so are curves parallel to the normal, because
            // they cannot be moved along it. SpiltElements divides the rest by checkNml, and its
            // First and Second lists are used with targetOrigin.First and targetOrigin.Second.
            var pair = MultiSpacing.SpiltElements(_pickedMeps.Where(m => m.Id != refWrap.Id && (!m.GetDirectionVector().IsParallelTo(checkNml.Normal))), checkNml);
            if (ElementPredicates.IsRegularMep(refWrap.Elem))
            {
                // For an MEP reference, each side keeps only curves for which
                // MultiSpacing.IsIsolate returns true, given the reference and that side's normal:
                // targetNml for First, -targetNml for Second.
                pair.First.RemoveAll(a => !MultiSpacing.IsIsolate(refWrap.Elem as MEPCurve, a, targetNml));
                pair.Second.RemoveAll(a => !MultiSpacing.IsIsolate(refWrap.Elem as MEPCurve, a, -targetNml));
            }

            if (pair.First.Count > 0)
            {
                // Duct and cable tray share one method, pipe and conduit the other. Both sides use
                // the same settings and differ only in the curve list and the reference plane.
                var spac = new MultiSpacing(pair.First.Cast<MEPCurve>(), targetOrigin.First, dist, SpacingDistance, InsulationUsage)
                {
                    DuctMethod = DuctCableTrayMethod,
                    CableTrayMethod = DuctCableTrayMethod,
                    PipeMethod = PipeConduitMethod,
                    ConduitMethod = PipeConduitMethod
                };
                spac.Execute();
            }

            if (pair.Second.Count > 0)
            {
                var spac = new MultiSpacing(pair.Second.Cast<MEPCurve>(), targetOrigin.Second, dist, SpacingDistance, InsulationUsage)
                {
                    DuctMethod = DuctCableTrayMethod,
                    CableTrayMethod = DuctCableTrayMethod,
                    PipeMethod = PipeConduitMethod,
                    ConduitMethod = PipeConduitMethod
                };
                spac.Execute();
            }

            // Shown only when both sides are empty, for example when every picked curve runs
            // parallel to the normal or the reference was the only curve picked.
            if (pair.First.Count <= 0 && pair.Second.Count <= 0)
            {
                TaskDialog.Show(Locale.Application.AppName, "在参照方向上没有可以调整的管线，请切换方向或基准。");
            }
        }

        /// <summary>
        /// 执行命令前的准备工作
        /// </summary>
        private void PrepareParams(UIApplication a)
        {
            // CmdAid supplies the view that both preparation paths measure against.
            var cmdAid = new CmdAid(a);
            // 基准面没有被拾取
            if (maxPlanarFace == null)
            {
                // Without a face or line an element reference is still needed. If none was picked,
                // OsbUtils.GetMostParalCount chooses one of the picked curves for the current size
                // type.
                if (refWrap == null)
                {
                    // WithInsulation maps to SizeType.Insulation, and any other usage maps to
                    // SizeType.Outside.
                    var sizeType = InsulationUsage == InsulationUsage.WithInsulation
                                       ? SizeType.Insulation
                                       : SizeType.Outside;
                    var refMep = OsbUtils.GetMostParalCount(_pickedMeps, sizeType);
                    refWrap = new ElemWrap(refMep);
                    maxPlanarFace = null;
                }

                // An element reference, picked or fallback, is handled by shape in
                // RefElemPostCmRequest.
                RefElemPostCmRequest(refWrap, cmdAid.View);
            }
            // 参照图元和基准面都被拾取到了
            else if (refWrap != null && maxPlanarFace != null)
            {
                // A picked face or line takes precedence over the element's own shape for the
                // center pair, while the outer pair is still measured from the element's solid.
                RefGeoObjPlannarFacePostCmRequest(refWrap, maxPlanarFace, cmdAid.View);
            }
        }

        /// <summary>
        ///     参照图元后，进行命令之前的处理
        /// </summary>
        /// <param name="refWrap"></param>
        /// <param name="view"></param>
        private void RefElemPostCmRequest(ElemWrap refWrap, View view)
        {
            var refElem = refWrap.Elem;
            // Linear elements are tried first. When GetLine(false) returns null, the floor, roof,
            // ceiling and column checks follow in that order.
            Line refLine = refWrap.GetLine(false);
            if (refLine != null)
            {
                RequestPostCatHandleElemLine(refLine, refWrap, view);
            }
            else if (PRED_FLOOR(refElem) || PRED_ROOF(refElem) || PRED_CEILING(refElem))
            {
                // Floors, roofs and ceilings are always spaced along +Z, whatever SpacingOrient
                // and the view are.
                RequestPostCatHandleCurve(refWrap, XYZ.BasisZ);
                RequestPostCatHandlePanel(refWrap, XYZ.BasisZ);
            }
            else if (PRED_COLUMN(refElem))
            {
                // Columns have no line, so their front direction comes from the instance
                // transform.
                RequestPostCatHandlePoint(refWrap, view);
            }
            else
            {
                // Any other element shape stops the commit with an exception naming the element.
                throw new NotImplementedException(refElem.ToString());
            }
        }

        /// <summary>
        /// 参照构件为线状时，计算调距的基准面
        /// </summary>
        /// <param name="refLine"></param>
        /// <param name="refElemWrap"></param>
        /// <param name="view"></param>
        /// <param name="useFaceRefNml"></param>
        private void RequestPostCatHandleElemLine(Line refLine, ElemWrap refElemWrap, View view, bool useFaceRefNml = false)
        {
            // First decides whether the line runs along the view direction or across it, then asks
            // the matching helper for the front normal.
            var lineOrient = GetLineElemSpacingOrientDir(refLine.Direction, view);
            var frontNml = lineOrient == SpacingOrient.Vertical
                               ? GetSelectedRefLineSpacingVerticalFrontNormal(refElemWrap, view)
                               : GetSelectedRefLineSpacingHorizontalFrontNormal(refElemWrap, view);
            DiagnosticUtils.Diagnostic("frontNml == " + ToStringUtils.ToString2(frontNml, 2));
            // With a picked line, the center pair passes through that line's origin instead of the
            // middle of the element's solid; the outer pair always comes from the solid.
            if (useFaceRefNml)
            {
                Plane plane = PlaneRevit.CreateByNormalAndOrigin(frontNml, refLine.Origin);
                innerRefPlaneTuple = new RPair<Plane, Plane>(plane, plane.Invert());
            }
            else
            {
                RequestPostCatHandleCurve(refElemWrap, frontNml);
            }

            RequestPostCatHandlePanel(refElemWrap, frontNml);
        }

        /// <summary>
        /// 判断线的方向相对视图是竖直方向还是水平方向
        /// </summary>
        /// <param name="fmDir"></param>
        /// <param name="view"></param>
        /// <returns></returns>
        private static SpacingOrient GetLineElemSpacingOrientDir(XYZ fmDir, View view)
        {
            // A zero direction has no angle to the view, so it is rejected up front.
            fmDir.AssertNotZeroVector("dir");

            XYZ viewDir;
            // 3D views use world Z as the reference direction; other views use their
            // ViewDirection.
            if (view is View3D)
            {
                viewDir = XYZ.BasisZ;
            }
            else
            {
                viewDir = view.ViewDirection;
            }

            var angle = fmDir.AngleTo(viewDir);
            var acuteAngle = AngleUtils.ToAcute0(angle);
            // Lines within 45° of that direction count as Vertical, all others as Horizontal. In a
            // 3D view a riser along (0,0,1) has angle 0 and is Vertical, while a run along (1,0,0)
            // has 90° and is Horizontal.
            if (acuteAngle.LessThan(RevitCommon.DoubleExtensions.UnitDegToRad(45d)))
            {
                return SpacingOrient.Vertical;
            }
            return SpacingOrient.Horizontal;
        }

        /// <summary>
        ///     取得线状构件的调节距离时的垂直方向
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        private XYZ GetSelectedRefLineSpacingVerticalFrontNormal(ElemWrap a, View view)
        {
            // Called for a line running along the view direction, where the element's
            // cross-section axes all lie roughly in the view plane.
            var line = a.GetLine(false) ?? throw ExceptionHelper.ArgumentNull("refLine");
            var vec0 = (view is View3D ? XYZ.BasisZ : view.ViewDirection);
            // The user's SpacingOrient picks the target in-view direction: up (world Y in 3D) for
            // Vertical, right (world X in 3D) for Horizontal.
            var curDir = SpacingOrient == SpacingOrient.Vertical
                             ? (view is View3D ? XYZ.BasisY : view.UpDirection)
                             : (view is View3D ? XYZ.BasisX : view.RightDirection);

            List<XYZ> candidateDirs;
            // An MEP curve offers its own Top and Right directions as candidates. A family
            // instance offers the two transform axes not aligned with its line.
            if (ElementPredicates.IsRegularMep(a.Elem))
            {
                var elemMep = a.Elem as MEPCurve;
                candidateDirs = new List<XYZ>
                    {elemMep.GetSelfDirection(RevitOrient.Top), elemMep.GetSelfDirection(RevitOrient.Right)};
            }
            else if (a.Elem is FamilyInstance innerFi)
            {
                candidateDirs = Get2DimBasisFrmFamilyInstn(innerFi);
            }
            else
            {
                // For other linear elements, a line along the view direction gives no usable cross
                // product, so the target direction is returned as it is. Otherwise the normal is
                // the line crossed with the view direction, passed through SurveyFront.
                if (line.Direction.IsParallelTo(vec0))
                {
                    return curDir;
                }
                return line.Direction.CrossProduct(vec0).SurveyFront();
            }

            // Candidates from a linked element are in link coordinates and are moved into host
            // coordinates before they are compared with view directions.
            if (a.IsLinked)
            {
                var linkTransform = a.LinkInstanceWrap.TotalTransform;
                candidateDirs = candidateDirs.Select(dir => linkTransform.OfVector(dir)).ToList();
            }

            // origNml is the line direction turned to point against the view direction. A riser
            // with direction (0,0,1) in a 3D view has a positive dot product with Z and becomes
            // (0,0,-1).
            var origNml = line.Direction.DotProduct(vec0) > 0 ? -line.Direction : line.Direction;
            // The candidate chosen is the one whose GetCardanVector image, taken with origNml and
            // the view direction, makes the smallest acute angle with the target direction.
            candidateDirs = candidateDirs.OrderBy(dir => dir.GetCardanVector(origNml, vec0).AcuteAngleTo(curDir)).ToList();
            return candidateDirs[0];
        }

        /// <summary>
        ///     取得线状构件的调节距离时的水平方向
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        private XYZ GetSelectedRefLineSpacingHorizontalFrontNormal(ElemWrap a, View view)
        {
            var line = a.GetLine(false) ?? throw ExceptionHelper.ArgumentNull("refLine");
            // Called for a line running across the view, where one cross-section axis can point
            // along the view direction.
            var vec0 = view is View3D ? XYZ.BasisZ : view.ViewDirection;

            List<XYZ> candidateDirs;
            if (ElementPredicates.IsRegularMep(a.Elem))
            {
                var elemMep = a.Elem as MEPCurve;
                candidateDirs = new List<XYZ>
                    {elemMep.GetSelfDirection(RevitOrient.Top), elemMep.GetSelfDirection(RevitOrient.Right)};
            }
            else if (a.Elem is FamilyInstance innerFi)
            {
                candidateDirs = Get2DimBasisFrmFamilyInstn(innerFi);
            }
            else
            {
                // For walls and other non-instance lines, the result depends only on geometry. A
                // wall along (1,0,0) in a plan view with ViewDirection (0,0,1) gives
                // (1,0,0)×(0,0,1) = (0,-1,0), whatever SpacingOrient is.
                return line.Direction.CrossProduct(vec0).Normalize();
            }

            if (a.IsLinked)
            {
                var linkTransform = a.LinkInstanceWrap.TotalTransform;
                candidateDirs = candidateDirs.Select(dir => linkTransform.OfVector(dir)).ToList();
            }

            // Candidates are sorted by acute angle to the view direction. Vertical spacing takes
            // the one most aligned with it (in 3D, the one closest to Z), and Horizontal takes the
            // least aligned one, which lies closest to the view plane.
            candidateDirs = candidateDirs.OrderBy(dir => AngleUtils.ToAcute0(dir.AngleTo(vec0))).ToList();
            if (SpacingOrient != SpacingOrient.Vertical)
            {
                return candidateDirs[candidateDirs.Count - 1];
            }
            return candidateDirs[0];
        }

        /// <summary>
        ///     参照构件为点状构件时，计算调距的基准面
        /// </summary>
        /// <param name="refWrap"></param>
        /// <param name="view"></param>
        private void RequestPostCatHandlePoint(ElemWrap refWrap, View view)
        {
            // Same view and target directions as GetSelectedRefLineSpacingVerticalFrontNormal.
            var viewDir = view is View3D ? XYZ.BasisZ : view.ViewDirection;
            var adjustDir = SpacingOrient == SpacingOrient.Vertical
                                ? (view is View3D ? XYZ.BasisY : view.UpDirection)
                                : (view is View3D ? XYZ.BasisX : view.RightDirection);
            // Only family instances are supported, because the front normal comes from their
            // transform axes.
            if (refWrap.Elem is FamilyInstance fi)
            {
                var tmpTrans = fi.GetTransform();
                var basisYAxis = tmpTrans.BasisY;
                var basisXAxis = tmpTrans.BasisX;
                // For a linked column, the X and Y axes are moved into host coordinates.
                if (refWrap.IsLinked)
                {
                    var t = refWrap.LinkInstanceWrap.TotalTransform;
                    basisYAxis = t.OfVector(basisYAxis);
                    basisXAxis = t.OfVector(basisXAxis);
                }

                // originNml is the instance's Z axis pointed downward: it is kept when its Z
                // component is negative and negated otherwise, so (0,0,1) becomes (0,0,-1).
                var originNml = tmpTrans.BasisZ.Z < 0 ? tmpTrans.BasisZ : -tmpTrans.BasisZ;
                var yAxis = basisYAxis.GetCardanVector(viewDir, originNml);
                // If the Y axis, mapped by GetCardanVector with the view direction and originNml,
                // lies within 45° of the target direction, the Y axis becomes the face normal;
                // otherwise the X axis does. Either one goes through SurveyFront.
                XYZ faceNml = yAxis.AcuteAngleTo(adjustDir).LessOrEqual(RevitCommon.DoubleExtensions.UnitDegToRad(45d)) ? basisYAxis.SurveyFront() : basisXAxis.SurveyFront();

                // Both the center pair and the outer pair are built along the same chosen normal.
                RequestPostCatHandleCurve(refWrap, faceNml);
                RequestPostCatHandlePanel(refWrap, faceNml);
            }
            else
            {
                // Any other point-located element stops the commit with NotImplementedException.
                const string message = "点位置驱动的构件尚未实现作为参照图元的处理方法。";
                throw new NotImplementedException(message);
            }
        }

        /// <summary>
        ///     基于拾取的几何面的法向量作为调距的法向量
        /// </summary>
        /// <param name="a"></param>
        /// <param name="refGeoObj"></param>
        /// <param name="view"></param>
        private void RefGeoObjPlannarFacePostCmRequest(ElemWrap a, GeometryObject refGeoObj, View view)
        {
            if (refGeoObj is PlanarFace planarFace)
            {
                var plane = planarFace.GetPlane();
                // The picked face's own plane becomes the center pair, so Center spacing measures
                // from the face itself. The outer pair is the element's extreme planes along the
                // face normal.
                innerRefPlaneTuple = new RPair<Plane, Plane>(plane, plane.Invert());
                RequestPostCatHandlePanel(a, plane.Normal);
            }
            else if (refGeoObj is Line line)
            {
                // A picked line is handled like a linear element, except that the center pair
                // passes through the line itself.
                RequestPostCatHandleElemLine(line, a, view, true);
            }
            else
            {
                // maxPlanarFace is only ever set to a PlanarFace or a Line, so other geometry
                // types are rejected here.
                throw ExceptionHelper.ArgumentWrongType(nameof(refGeoObj));
            }
        }

        /// <summary>
        ///     计算参照构件在指定方向上的外侧基准面
        /// </summary>
        /// <param name="refWrap"></param>
        /// <param name="vector"></param>
        private void RequestPostCatHandlePanel(ElemWrap refWrap, XYZ vector)
        {
            // With insulation selected, the insulation solid is used when GetInsulationSolid
            // returns one, and the union solid otherwise.
            var insUsage = InsulationUsage == InsulationUsage.WithInsulation;
            var refWrapSolid = insUsage
                                   ? refWrap.GetInsulationSolid(false) ?? refWrap.GetUnionSolid(false)
                                   : refWrap.GetUnionSolid(false);
            // ClosestFarthestPoints(vector, 100) returns the pair of extreme points whose First
            // and Second positions anchor the two planes below.
            var pair = refWrapSolid.ClosestFarthestPoints(vector, 100);
            // pair.First gets a plane facing -vector, and pair.Second gets one facing +vector.
            var plane = PlaneRevit.CreateByNormalAndOrigin(-vector, pair.First);
            var plane2 = PlaneRevit.CreateByNormalAndOrigin(vector, pair.Second);

            // The tuple's First is the +vector plane at pair.Second, matching the center pair,
            // whose First also faces +vector.
            outerRefPlaneTuple = RPair.Create(plane2, plane);
        }

        /// <summary>
        ///     计算参照构件在指定方向上的中心基准面
        /// </summary>
        /// <param name="refWrap"></param>
        /// <param name="vector"></param>
        private void RequestPostCatHandleCurve(ElemWrap refWrap, XYZ vector)
        {
            var insUsage = InsulationUsage == InsulationUsage.WithInsulation;
            var refWrapSolid = insUsage
                                   ? refWrap.GetInsulationSolid(false) ?? refWrap.GetUnionSolid(false)
                                   : refWrap.GetUnionSolid(false);
            var pair = refWrapSolid.ClosestFarthestPoints(vector, 100);
            // The center plane lies midway between the extreme points. With extremes at z=10 and
            // z=12 and vector +Z, it sits at z=11.
            var origin = (pair.First + pair.Second) / 2;
            var plane3 = PlaneRevit.CreateByNormalAndOrigin(vector, origin);
            // First faces along vector, and Second is the same plane inverted.
            innerRefPlaneTuple = RPair.Create(plane3, plane3.Invert());
        }

        /// <summary>
        ///     取得靠近的面和远离的面
        /// </summary>
        /// <returns></returns>
        private RPair<Plane, Plane> GetTargetOrigin()
        {
            SpacingMethod duRefMethod, pcRefMethod, bdRefMethod;
            // Resolves SameAs before the choice below, so only Center or Exterior should reach the
            // switch.
            GetSpacingMethods(out duRefMethod, out pcRefMethod, out bdRefMethod);
            SpacingMethod finalMethod;
            var sampleElem = refWrap.Elem;
            // The reference element's class decides which method applies: duct or cable tray, pipe
            // or conduit, or anything else (walls, framing, columns, floors, ceilings, roofs),
            // which uses the building method.
            if (sampleElem is Duct || sampleElem is CableTray)
            {
                finalMethod = duRefMethod;
            }
            else if (sampleElem is Pipe || sampleElem is Conduit)
            {
                finalMethod = pcRefMethod;
            }
            else
            {
                finalMethod = bdRefMethod;
            }

            // Center measures from the inner pair (the center plane or the picked face), and
            // Exterior from the outer pair of extreme faces.
            switch (finalMethod)
            {
                case SpacingMethod.Center:
                    return innerRefPlaneTuple;
                case SpacingMethod.Exterior:
                    return outerRefPlaneTuple;
                default:
                    // Any value other than Center or Exterior stops the commit here.
                    throw ExceptionHelper.ArgumentOutOfRange(nameof(finalMethod), finalMethod.ToString());
            }
        }

        private void GetSpacingMethods(out SpacingMethod duRefMethod, out SpacingMethod pcRefMethod,
                                       out SpacingMethod bdRefMethod)
        {
            // SameAs defers to the method used for moving curves of the same kind. A duct
            // reference method of SameAs with DuctCableTrayMethod Exterior resolves to Exterior.
            duRefMethod = ReferDcutCableTrayMethod == SpacingMethod.SameAs ? DuctCableTrayMethod : ReferDcutCableTrayMethod;
            pcRefMethod = ReferPipeConduitMethod == SpacingMethod.SameAs ? PipeConduitMethod : ReferPipeConduitMethod;
            // Taken as it is, because its setter already limits it to Center or Exterior.
            bdRefMethod = ReferBuildingMethod;
        }

        /// <summary>
        ///     取得族实例中除定位线方向外的两个基向量
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static List<XYZ> Get2DimBasisFrmFamilyInstn(FamilyInstance value)
        {
            // The instance must have a location line; a null line fails AssertNotNull.
            var elemLine = value.GetLine();
            elemLine.AssertNotNull(nameof(elemLine));
            var fmDir = elemLine.Direction;
            var transform = value.GetTransform();
            // Z is tested first. If the line runs closest to the transform's Z axis, Y and X are
            // returned as the cross-section axes.
            var tuple = transform.AxisCloseToVector(fmDir, AxisName.Z, AxisName.Y, AxisName.X);
            switch (tuple)
            {
                case AxisName.Z:
                    return new List<XYZ> {transform.GetAxisBasis(AxisName.Y), transform.GetAxisBasis(AxisName.X)};
                default:
                    // Otherwise only Y and X are compared, and the two axes not matched to the
                    // line are returned. A beam whose line runs along its X axis yields Z and Y.
                    tuple = transform.AxisCloseToVector(fmDir, AxisName.Y, AxisName.X);
                    if (tuple == AxisName.Y)
                    {
                        return new List<XYZ> {transform.GetAxisBasis(AxisName.Z), transform.GetAxisBasis(AxisName.X)};
                    }

                    return new List<XYZ> {transform.GetAxisBasis(AxisName.Z), transform.GetAxisBasis(AxisName.Y)};
            }
        }

        #endregion

        #region View Events

        /// <inheritdoc />
        protected override void HandleMsg(MessageToken mt)
        {
        }

        /// <inheritdoc />
        protected override void HandleKeyUp(System.Windows.Forms.KeyEventArgs e)
        {
            // Keys depend on the phase: during a reference pick they switch picker modes;
            // otherwise they start a reference pick or set the orientation.
            if (IsPickingRefer)
            {
                switch (e.KeyData)
                {
                    case System.Windows.Forms.Keys.D:
                        // D and F go through IfPickGeometry's setter, which restarts the reference
                        // pick only when the value actually changes.
                        IfPickGeometry = false;
                        break;
                    case System.Windows.Forms.Keys.F:
                        IfPickGeometry = true;
                        break;
                    case System.Windows.Forms.Keys.L:
                        // L flips AllowLink, and its setter restarts the running reference pick.
                        AllowLink = !AllowLink;
                        break;
                }
            }
            else
            {
                switch (e.KeyData)
                {
                    case System.Windows.Forms.Keys.R:
                        // RaisePickReferCmd pauses multi-picking through RaisePickRefer;
                        // CanPickRefer is the guard provided for it.
                        RaisePickReferCmd.Execute(null);
                        break;
                    case System.Windows.Forms.Keys.H:
                        // Orientation changes restart nothing; the value is read only when Commit
                        // builds the planes.
                        SpacingOrient = SpacingOrient.Horizontal;
                        break;
                    case System.Windows.Forms.Keys.V:
                        SpacingOrient = SpacingOrient.Vertical;
                        break;
                }
            }
        }

        #endregion

        #region 变量

        #region 成员变量

        /// <summary>
        /// Holds default(SpacingOrient) until H or V is pressed, because Init does not load it.
        /// </summary>
        private SpacingOrient _spacingOrient;

        /// <summary>
        /// All four curve categories start enabled, and since Init does not load them, every new
        /// instance starts with all four enabled.
        /// </summary>
        private bool _ductChecked = true;
        private bool _pipeChecked = true;
        private bool _cableTrayChecked = true;
        private bool _conduitChecked = true;
        /// <summary>
        /// These defaults match the fallbacks Init passes to GuiConfigUtils.ToEnum.
        /// </summary>
        private SpacingMethod _ductCableTrayMethod = SpacingMethod.Exterior;
        private SpacingMethod _pipeConduitMethod = SpacingMethod.Center;

        /// <summary>
        /// Stored in the unit produced by UnitMmToFt, like the presets; Init replaces it with the
        /// stored config value.
        /// </summary>
        private double _firstDistance = RevitCommon.DoubleExtensions.UnitMmToFt(300d);
        private double _selectedFirstDistItem;
        /// <summary>
        /// Offset presets from UnitMmToFt of 50 to 300; the spacing list below has the same values.
        /// </summary>
        private ObservableCollection<double> _firstDistPresets = new ObservableCollection<double>
        {
             RevitCommon.DoubleExtensions.UnitMmToFt(50d),
             RevitCommon.DoubleExtensions.UnitMmToFt(100d),
             RevitCommon.DoubleExtensions.UnitMmToFt(150d),
             RevitCommon.DoubleExtensions.UnitMmToFt(200d),
             RevitCommon.DoubleExtensions.UnitMmToFt(300d)
         };
        private double _selectedSpacingDistItem;
        private ObservableCollection<double> _spacingDistPresets = new ObservableCollection<double>
{
                          RevitCommon.DoubleExtensions.UnitMmToFt(50d),
                          RevitCommon.DoubleExtensions.UnitMmToFt(100d),
                          RevitCommon.DoubleExtensions.UnitMmToFt(150d),
                          RevitCommon.DoubleExtensions.UnitMmToFt(200d),
                          RevitCommon.DoubleExtensions.UnitMmToFt(300d)
                      };

        /// <summary>
        /// Equal spacing is on by default, so FirstDistance is ignored until it is turned off.
        /// </summary>
        private bool _ifConsistantDistance = true;
        private double _spacingDistance = RevitCommon.DoubleExtensions.UnitMmToFt(300d);

        /// <summary>
        /// Face/line picking is the default reference mode; D switches to element picking during a
        /// reference pick.
        /// </summary>
        private bool _ifPickGeometry = true;
        private bool _referDuctChecked = true;
        private bool _referPipeChecked = true;
        private bool _referCableTrayChecked = true;
        private bool _referConduitChecked = true;
        /// <summary>
        /// SameAs by default, so MEP references follow the curve methods unless they are set
        /// otherwise.
        /// </summary>
        private SpacingMethod _referDcutCableTrayMethod = SpacingMethod.SameAs;
        private SpacingMethod _referPipeConduitMethod = SpacingMethod.SameAs;

        private bool _referWallChecked = true;
        private bool _referStructrualFramingChecked = true;
        private bool _referColumnChecked = true;
        private bool _referFloorChecked = true;
        private bool _referCeilingChecked = true;
        private bool _referRoofChecked = true;
        private SpacingMethod _referBuildingMethod = SpacingMethod.Exterior;
        /// <summary>
        /// Linked elements are off by default; L toggles them during a reference pick.
        /// </summary>
        private bool _allowLink;

        /// <summary>
        /// default(InsulationUsage) until Init loads it, with WithInsulation as the fallback.
        /// </summary>
        private InsulationUsage _insulationUsage;

        /// <summary>
        /// Backing fields for the lazily created commands; each stays null until its property is
        /// first read.
        /// </summary>
        private RelayCommand _firstDistPresetChangedCmd;
        private RelayCommand _spacingDistPresetChangedCmd;
        private RelayCommand _referCategoriesChangedCmd;
        #endregion

        /// <summary>
        /// 被拾取的参照图元
        /// </summary>
        private ElemWrap refWrap;

        /// <summary>
        ///     参照构件外侧的基准面（远离的面和靠近的面）
        /// </summary>
        private RPair<Plane, Plane> outerRefPlaneTuple { get; set; }

        /// <summary>
        ///     参照构件中心的基准面及其反向面
        /// </summary>
        private RPair<Plane, Plane> innerRefPlaneTuple { get; set; }
        #endregion
    }
}
