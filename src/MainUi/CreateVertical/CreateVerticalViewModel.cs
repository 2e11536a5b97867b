/*
 * Drives a Revit command that places a vertical duct, pipe, cable tray or conduit at a picked plan
 * point between two absolute elevations. The bound UI edits category, family, curve type, system
 * type, sizes, offsets, angle and a nine-patch alignment. Dictionaries keyed by category and
 * family remember the last choices, so switching back restores them. SingleLoop picks a point with
 * PickMain and, when one was picked, runs Commit. Commit validates the input, casts a ray for a
 * same-category curve under the point, and routes to ConnectCase or DisconnectCase. Init fills the
 * level, system-type and curve-type lists from the document before CategoryChanged and
 * FamilyChanged choose the defaults.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Common;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using MainUi;
using MainUi.NorneRixBase;
using MepAdjustment;
using MepConnection;
using RevitCommon;
using UiCommon;
using Wintellect.PowerCollections;
using MEPCurveExt = RevitCommon.MEPCurveExt;
using MepFamilyUtils = RevitCommon.MepFamilyUtils;
using UiDocumentExt = RevitCommon.UiDocumentExt;
using XyzExtensions = RevitCommon.XyzExtensions;
using SizeType = RevitCommon.SizeType;

namespace MainUi.CreateVertical {
    public sealed class CreateVerticalViewModel : NaiveVmBase {
        /// <summary>
        /// Only fills defaults and empty containers. Lists that need the open document (levels,
        /// system types, curve types) stay empty until Init runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CreateVerticalViewModel() {
            // Default vertical length, in the same conversion as the other defaults. Init uses it
            // as EndOffset when both elevations are still near zero.
            _StrokeBuffer = RevitCommon.DoubleExtensions.UnitMmToFt(2800.0);
            // Minimum allowed distance between the start and end elevations. Both
            // OffsetErrorChanged and Commit use it to reject a near-zero length.
            _OffsetTolerance = RevitCommon.DoubleExtensions.UnitMmToFt(3.0);
            // Symmetric bound applied to both StartElevation and EndElevation. Unlike the sizes,
            // it is not passed through UnitMmToFt.
            _OffsetRange = 30000;
            // One full turn in radians. Commit accepts Angle only within -_2Pi to +_2Pi.
            _2Pi = 2 * Math.PI;
            // Per-category default sizes. The loop below copies them into the per-family size
            // dictionaries.
            _DuctWidth = RevitCommon.DoubleExtensions.UnitMmToFt(800.0);
            _DuctHeight = RevitCommon.DoubleExtensions.UnitMmToFt(400.0);
            _DuctDiameter = RevitCommon.DoubleExtensions.UnitMmToFt(800.0);
            _PipeDiameter = RevitCommon.DoubleExtensions.UnitMmToFt(50.0);
            _CableTrayWidth = RevitCommon.DoubleExtensions.UnitMmToFt(400.0);
            _CableTrayHeight = RevitCommon.DoubleExtensions.UnitMmToFt(200.0);
            _ConduitDiameter = RevitCommon.DoubleExtensions.UnitMmToFt(32.0);

            // Each category's family list is copied into its own List. CategoryChanged assigns one
            // of these lists to FamilyItems.
            _DuctFamilies = new List<MepFamily>(MepCategoryUtils.GetFamilies(MepCategory.Duct));
            _PipeFamilies = new List<MepFamily>(MepCategoryUtils.GetFamilies(MepCategory.Pipe));
            _CableTrayFamilies = new List<MepFamily>(MepCategoryUtils.GetFamilies(MepCategory.CableTray));
            _ConduitFamilies = new List<MepFamily>(MepCategoryUtils.GetFamilies(MepCategory.Conduit));
            // Empty until Init queries the document. CategoryChanged copies these into
            // MepSystemTypeItems for ducts and pipes.
            _MechanicalSystemTypeItems = new List<MechanicalSystemType>();
            _PipingSystemTypeItems = new List<PipingSystemType>();
            _MepCurveTypeItemsDic = new Dictionary<MepFamily, List<MEPCurveType>>();

            // The four categories offered to the user. SafeGetCategory1, SafeSetCategory1 and
            // Commit accept the same four.
            _CategoryItems = new List<MepCategory>() {
                MepCategory.Duct,
                MepCategory.Pipe,
                MepCategory.CableTray,
                MepCategory.Conduit,
            };
            _FamilyItems = new List<MepFamily>();
            _MepCurveTypeItems = new List<MEPCurveType>();
            // Only Center and Exterior are offered. RoundMethod is read back from GuiConfig in
            // Init with Center as the fallback.
            _RoundMethodItems = new ObservableCollection<SpacingMethod>() { SpacingMethod.Center, SpacingMethod.Exterior, };
            _Diameter = RevitCommon.DoubleExtensions.UnitMmToFt(50);
            _Width = RevitCommon.DoubleExtensions.UnitMmToFt(800.0);
            _Height = RevitCommon.DoubleExtensions.UnitMmToFt(400.0);
            _SelectedInsertAlignment = NinePatchWpfAlignment.Center;
            // Backing values of the properties marked obsolete further down.
            _IsLocating = RevitCommon.DoubleExtensions.UnitMmToFt(400.0);
            _WidthLocating = RevitCommon.DoubleExtensions.UnitMmToFt(800.0);

            #region 宽度和高度
            _FamilyChoiceToDiameter = new Dictionary<MepFamily, double>();
            _FamilyChoiceToWidth = new Dictionary<MepFamily, double>();
            _FamilyChoiceToHeight = new Dictionary<MepFamily, double>();

            // Every category starts at Undefined. The entry is replaced the first time Family is
            // set to a family of that category; until then CategoryChanged picks the first family
            // in the list.
            _CategoryToFamilyChoice = new Dictionary<MepCategory, MepFamily>();
            _CategoryToFamilyChoice.Add(MepCategory.Duct, MepFamily.Undefined);
            _CategoryToFamilyChoice.Add(MepCategory.Pipe, MepFamily.Undefined);
            _CategoryToFamilyChoice.Add(MepCategory.CableTray, MepFamily.Undefined);
            _CategoryToFamilyChoice.Add(MepCategory.Conduit, MepFamily.Undefined);

            _FamilyChoiceToMepCurveType = new Dictionary<MepFamily, MEPCurveType>();
            _FamilyChoiceToMepSystemType = new Dictionary<MepFamily, MEPSystemType>();
            // Each regular family gets a null curve-type slot plus default sizes. Round duct, pipe
            // and conduit get a diameter; oval duct, rectangular duct and cable trays get a width
            // and height. Only duct and pipe families get a system-type slot, so MepSystemType
            // never stores a choice for cable trays or conduits. Any other family in
            // RegularFamilies throws here, so each new regular family needs a case.
            foreach (MepFamily fml in MepFamilyUtils.RegularFamilies) {
                _FamilyChoiceToMepCurveType.Add(fml, null);
                switch (fml) {
                    case MepFamily.RoundDuct:
                        _FamilyChoiceToDiameter.Add(fml, _DuctDiameter);
                        _FamilyChoiceToMepSystemType.Add(fml, null);
                        break;
                    case MepFamily.OvalDuct:
                    case MepFamily.RectangularDuct:
                        _FamilyChoiceToWidth.Add(fml, _DuctWidth);
                        _FamilyChoiceToHeight.Add(fml, _DuctHeight);
                        _FamilyChoiceToMepSystemType.Add(fml, null);
                        break;
                    case MepFamily.PipeTypes:
                        _FamilyChoiceToDiameter.Add(fml, _PipeDiameter);
                        _FamilyChoiceToMepSystemType.Add(fml, null);
                        break;
                    case MepFamily.CableTrayWithFittings:
                    case MepFamily.CableTrayWithoutFittings:
                        _FamilyChoiceToWidth.Add(fml, _CableTrayWidth);
                        _FamilyChoiceToHeight.Add(fml, _CableTrayHeight);
                        break;
                    case MepFamily.ConduitWithFittings:
                    case MepFamily.ConduitWithoutFittings:
                        _FamilyChoiceToDiameter.Add(fml, _ConduitDiameter);
                        break;
                    default:
                        throw ExceptionHelper.ArgumentOutOfRange(nameof(fml), fml.ToString());
                }
            }
            #endregion
        }

        #region SingleLoop和PickMain所使用的字段
        /// <summary>
        /// Set by PickMain and reset to null at the start of each pick. SingleLoop commits only
        /// when it is non-null.
        /// </summary>
        public Autodesk.Revit.DB.XYZ InsertXYZ { get; internal set; }
        private MEPCurve _ReferElem;
        /// <summary>
        /// The getter drops a reference whose element is no longer valid, so callers see null
        /// instead of an invalid MEPCurve. PickRefer and Reset clear it explicitly.
        /// </summary>
        public MEPCurve ReferElem {
            get {
                if (_ReferElem != null && !_ReferElem.IsValidObject) {
                    _ReferElem = null;
                }
                return _ReferElem;
            }
            set { _ReferElem = value; }
        }

        /// <summary>
        /// Resolved from CreateVerticalCmd.PlanViewId on each pick. Its view direction defines the
        /// sketch plane, and its right and up directions orient the new element and sort ray hits.
        /// </summary>
        public ViewPlan CurrentPlanView { get; internal set; }
        #endregion

        #region 默认尺寸
        private readonly double _DuctWidth;

        private readonly double _DuctHeight;

        private readonly double _DuctDiameter;

        private readonly double _PipeDiameter;

        private readonly double _CableTrayWidth;

        private readonly double _CableTrayHeight;

        private readonly double _ConduitDiameter;
        #endregion

        #region XAML Binding Property
        private List<MepCategory> _CategoryItems;

        /// <summary>
        /// The bound lists and selections below are refreshed by CategoryChanged and FamilyChanged.
        /// Those run from the view's commands and from Init, not from these setters.
        /// </summary>
        public List<MepCategory> CategoryItems {
            get { return _CategoryItems; }
            set { Set(() => CategoryItems, ref _CategoryItems, value); }
        }
        private MepCategory _Category;

        /// <summary>
        /// Besides notifying, the setter records the value in _Category1 when it is one of the four
        /// real categories. This lets Init restore the last category even after Reset sets it to
        /// None. It does not refresh FamilyItems; CategoryChanged does that.
        /// </summary>
        public MepCategory Category {
            get { return _Category; }
            set {
                Set(() => Category, ref _Category, value);
                SafeSetCategory1(value);
            }
        }

        private readonly List<MepFamily> _DuctFamilies;

        private List<MepFamily> DuctFamilies => _DuctFamilies;

        private readonly List<MepFamily> _PipeFamilies;

        private List<MepFamily> PipeFamilies => _PipeFamilies;

        private readonly List<MepFamily> _CableTrayFamilies;

        private List<MepFamily> CableTrayFamilies => _CableTrayFamilies;

        private readonly List<MepFamily> _ConduitFamilies;

        private List<MepFamily> ConduitFamilies => _ConduitFamilies;

        private List<MechanicalSystemType> _MechanicalSystemTypeItems;

        private List<MechanicalSystemType> MechanicalSystemTypeItems {
            get { return _MechanicalSystemTypeItems; }
            set { _MechanicalSystemTypeItems = value; }
        }

        private List<PipingSystemType> _PipingSystemTypeItems;

        private List<PipingSystemType> PipingSystemTypeItems {
            get { return _PipingSystemTypeItems; }
            set { _PipingSystemTypeItems = value; }
        }

        /// <summary>
        /// Filled in Init with one entry per regular family. FamilyChanged indexes it directly with
        /// Family, so Family must be a key by then or the indexer throws.
        /// </summary>
        private readonly Dictionary<MepFamily, List<MEPCurveType>> _MepCurveTypeItemsDic;

        private Dictionary<MepFamily, List<MEPCurveType>> MepCurveTypeItemsDic => _MepCurveTypeItemsDic;

        /// <summary>
        /// 带有大小边的类型使用此字段存储值
        /// </summary>
        private readonly Dictionary<MepFamily, double> _FamilyChoiceToWidth;

        /// <summary>
        /// 带有大小边的类型使用此字段存储值
        /// </summary>
        private readonly Dictionary<MepFamily, double> _FamilyChoiceToHeight;

        /// <summary>
        /// 带有直径的类型使用此字段存储值
        /// </summary>
        private readonly Dictionary<MepFamily, double> _FamilyChoiceToDiameter;

        private MepFamily _Family;

        /// <summary>
        /// The choice is remembered for the current category only when the family belongs to it.
        /// While the main point pick is running, this and the size and placement setters call
        /// ContinuePicking; PickMain handles a Continued result by picking again.
        /// </summary>
        public MepFamily Family {
            get { return _Family; }
            set {
                Set(() => Family, ref _Family, value);
                if (Category == MepFamilyUtils.GetCategory(value)) {
                    _CategoryToFamilyChoice[Category] = value;
                }
                if (IsPickingMain) { PickingTracker.ContinuePicking(); }
            }
        }
        private List<MepFamily> _FamilyItems;

        public List<MepFamily> FamilyItems {
            get { return _FamilyItems; }
            set { Set(() => FamilyItems, ref _FamilyItems, value); }
        }

        private List<MEPCurveType> _MepCurveTypeItems;

        public List<MEPCurveType> MepCurveTypeItems {
            get { return _MepCurveTypeItems; }
            set { Set(() => MepCurveTypeItems, ref _MepCurveTypeItems, value); }
        }

        private MEPCurveType _MepCurveType;

        /// <summary>
        /// The bound value is replaced by the matching instance in MepCurveTypeItems via
        /// HitElement, so the combo box finds it in its list. The per-family memory is updated only
        /// for a valid type and a family that has a slot.
        /// </summary>
        public MEPCurveType MepCurveType {
            get { return _MepCurveType; }
            set {
                Set(() => MepCurveType, ref _MepCurveType, value.HitElement(MepCurveTypeItems));
                if (value != null && value.IsValidObject && _FamilyChoiceToMepCurveType.ContainsKey(Family)) {
                    _FamilyChoiceToMepCurveType[Family] = value;
                }
            }
        }
        private List<MEPSystemType> _MepSystemTypeItems;

        public List<MEPSystemType> MepSystemTypeItems {
            get { return _MepSystemTypeItems; }
            set { Set(() => MepSystemTypeItems, ref _MepSystemTypeItems, value); }
        }

        private MEPSystemType _MepSystemType;

        /// <summary>
        /// Same mapping as MepCurveType, but against MepSystemTypeItems. Only duct and pipe
        /// families have a slot, so other families never store a system type.
        /// </summary>
        public MEPSystemType MepSystemType {
            get { return _MepSystemType; }
            set {
                Set(() => MepSystemType, ref _MepSystemType, value.HitElement(MepSystemTypeItems));
                if (value != null && value.IsValidObject && _FamilyChoiceToMepSystemType.ContainsKey(Family)) {
                    _FamilyChoiceToMepSystemType[Family] = value;
                }
            }
        }

        private double _Diameter;
        /// <summary>
        /// UI上输入的直径值，单位是英尺
        /// </summary>
        public double Diameter {
            // The value is also stored for the current family when that family is sized by
            // diameter. FamilyChanged reads it back when the family is selected again.
            get { return _Diameter; }
            set {
                Set(() => Diameter, ref _Diameter, value);
                if (_FamilyChoiceToDiameter.ContainsKey(Family)) {
                    _FamilyChoiceToDiameter[Family] = value;
                }
                if (IsPickingMain) { PickingTracker.ContinuePicking(); }
            }
        }

        private SpacingMethod _RoundMethod;
        /// <summary>
        /// Passed to CalcNinePatchMove2 only while IfEnableRoundMethod is true. Reset writes it to
        /// GuiConfig as text, and Init reads it back.
        /// </summary>
        public SpacingMethod RoundMethod {
            get { return _RoundMethod; }
            set { Set(() => RoundMethod, ref _RoundMethod, value); }
        }

        /// <summary>
        /// The spacing choice applies only to round curves placed off centre. IsRound and
        /// SelectedInsertAlignment raise change notifications for it because it has no setter of
        /// its own.
        /// </summary>
        public bool IfEnableRoundMethod =>
            IsRound && SelectedInsertAlignment != NinePatchWpfAlignment.Center;

        private ObservableCollection<SpacingMethod> _RoundMethodItems;

        public ObservableCollection<SpacingMethod> RoundMethodItems {
            get { return _RoundMethodItems; }
            set { Set(() => RoundMethodItems, ref _RoundMethodItems, value); }
        }
        private double _Width;
        /// <summary>
        /// Stored for the current family only when that family has a width entry, which means oval
        /// and rectangular ducts and cable trays.
        /// </summary>
        public double Width {
            get { return _Width; }
            set {
                Set(() => Width, ref _Width, value);
                if (_FamilyChoiceToWidth.ContainsKey(Family)) {
                    _FamilyChoiceToWidth[Family] = value;
                }
                if (IsPickingMain) { PickingTracker.ContinuePicking(); }
            }
        }
        private double _Height;
        /// <summary>
        /// Stored for the current family only when that family has a height entry. The families are
        /// the same ones that use Width.
        /// </summary>
        public double Height {
            get { return _Height; }
            set {
                Set(() => Height, ref _Height, value);
                if (_FamilyChoiceToHeight.ContainsKey(Family)) {
                    _FamilyChoiceToHeight[Family] = value;
                }
                if (IsPickingMain) { PickingTracker.ContinuePicking(); }
            }
        }
        private bool _IsRound;

        public bool IsRound {
            get { return _IsRound; }
            set {
                Set(() => IsRound, ref _IsRound, value);
                RaisePropertyChanged(() => IfEnableRoundMethod);
            }
        }

        /// <summary>
        /// Recomputed from the selected curve type. FamilyChanged calls it last, after MepCurveType
        /// has been chosen.
        /// </summary>
        private void SetToIsRoundInEvent() {
            IsRound = MepCurveTypeExt.IsRound(MepCurveType);
        }

        private Level _ReferLevel;

        /// <summary>
        /// The offsets are relative to this level's elevation. Changing it keeps the absolute
        /// elevations and only changes the displayed offsets. For example, StartElevation 10 shows
        /// StartOffset 6 on a level at 4, and 10 on a level at 0.
        /// </summary>
        public Level ReferLevel {
            get { return _ReferLevel; }
            set {
                Set(() => ReferLevel, ref _ReferLevel, value.HitElement(LevelItems));
                RaisePropertyChanged(() => StartOffset);
                RaisePropertyChanged(() => EndOffset);
            }
        }

        /// <summary>
        /// Falls back to zero when no level is selected, so the offsets then equal the absolute
        /// elevations.
        /// </summary>
        public double ReferElevation => ReferLevel?.Elevation ?? 0.0;

        private ObservableCollection<Level> _LevelItems;

        public ObservableCollection<Level> LevelItems {
            get { return _LevelItems; }
            set { Set(() => LevelItems, ref _LevelItems, value); }
        }

        private double _StartElevation;

        /// <summary>
        /// Absolute elevation, which is what creation and validation use. Each assignment re-runs
        /// OffsetErrorChanged and refreshes the matching offset in the UI.
        /// </summary>
        internal double StartElevation {
            get { return _StartElevation; }
            set {
                _StartElevation = value;
                OffsetErrorChanged();
                RaisePropertyChanged(() => StartOffset);
            }
        }

        private double _EndElevation;

        internal double EndElevation {
            get { return _EndElevation; }
            set {
                _EndElevation = value;
                OffsetErrorChanged();
                RaisePropertyChanged(() => EndOffset);
            }
        }

        /// <summary>
        /// 设置起点或终点的偏移值
        /// 偏移值的正负和三维坐标系中的正负一致
        /// </summary>
        public double StartOffset {
            // Reads and writes go through ReferElevation. With a level at 4 ft, setting
            // StartOffset to -1 stores StartElevation 3, which is below the level.
            get { return StartElevation - ReferElevation; }
            set { StartElevation = value + ReferElevation; }
        }

        /// <summary>
        /// 设置起点或终点的偏移值
        /// 偏移值的正负和三维坐标系中的正负一致
        /// </summary>
        public double EndOffset {
            // Same conversion as StartOffset, but applied to EndElevation.
            get { return EndElevation - ReferElevation; }
            set { EndElevation = value + ReferElevation; }
        }

        private bool _OffsetError;

        public bool OffsetError {
            get { return _OffsetError; }
            set { Set(() => OffsetError, ref _OffsetError, value); }
        }
        private string _OffsetErrorTip;

        public string OffsetErrorTip {
            get { return _OffsetErrorTip; }
            set { Set(() => OffsetErrorTip, ref _OffsetErrorTip, value); }
        }

        private readonly double _StrokeBuffer;

        private readonly double _OffsetTolerance;

        private readonly double _OffsetRange;

        /// <summary>
        /// Checks run in order, and the first match sets the tip. The too-close check comes first,
        /// then the reversed-order warning, then the end range and finally the start range. For
        /// example, start 5 and end 2 only gets the reversed warning; Commit later swaps the two
        /// instead of refusing them.
        /// </summary>
        private void OffsetErrorChanged() {
            double offset = Math.Abs(EndElevation - StartElevation);
            if (offset.LessThan(_OffsetTolerance)) {
                OffsetError = true;
                OffsetErrorTip = "起点与终点的偏移值太过接近。";
            } else if (EndElevation.LessOrEqual(StartElevation)) {
                OffsetError = true;
                OffsetErrorTip = "起点高于终点，如果继续执行操作，则两个偏移值将被自动互换。";
            } else if (EndElevation.LessThan(-_OffsetRange) || EndElevation.GreaterThan(_OffsetRange)) {
                OffsetError = true;
                OffsetErrorTip = "终点偏移值超出范围。";
            } else if (StartElevation.LessThan(-_OffsetRange) || StartElevation.GreaterThan(_OffsetRange)) {
                OffsetError = true;
                OffsetErrorTip = "起点偏移值超出范围。";
            } else {
                OffsetError = false;
                OffsetErrorTip = null;
            }
        }

        private double _Angle;

        /// <summary>
        /// 单位为弧度
        /// </summary>
        public double Angle {
            // Radians. Commit uses it to rotate the new element about InsertXYZ and, when
            // auto-rotate is off, to compare it with the hit curve's direction.
            get { return _Angle; }
            set {
                Set(() => Angle, ref _Angle, value);
                if (IsPickingMain) { PickingTracker.ContinuePicking(); }
            }
        }

        private readonly double _2Pi;

        private NinePatchWpfAlignment _SelectedInsertAlignment;

        /// <summary>
        /// Also re-evaluates IfEnableRoundMethod, since a centred insert disables the round spacing
        /// choice. Commit only connects automatically when this is Center.
        /// </summary>
        public NinePatchWpfAlignment SelectedInsertAlignment {
            get { return _SelectedInsertAlignment; }
            set {
                Set(() => SelectedInsertAlignment, ref _SelectedInsertAlignment, value);
                RaisePropertyChanged(() => IfEnableRoundMethod);
                if (IsPickingMain) { PickingTracker.ContinuePicking(); }
            }
        }

        private double _WidthGap;

        /// <summary>
        /// Each change is written straight to GuiConfig, and Init reloads it. The value is also
        /// passed to CalcNinePatchMove2 as the horizontal gap.
        /// </summary>
        public double WidthGap {
            get { return _WidthGap; }
            set {
                Set(() => WidthGap, ref _WidthGap, value);
                Workspace.GuiConfig.CreateVerticalWidthGap = value;
                if (IsPickingMain) { PickingTracker.ContinuePicking(); }
            }
        }

        private double _HeightGap;

        /// <summary>
        /// Persisted and reloaded the same way as WidthGap. It is passed to CalcNinePatchMove2 as
        /// the vertical gap.
        /// </summary>
        public double HeightGap {
            get { return _HeightGap; }
            set {
                Set(() => HeightGap, ref _HeightGap, value);
                Workspace.GuiConfig.CreateVerticalHeightGap = value;
                if (IsPickingMain) { PickingTracker.ContinuePicking(); }
            }
        }

        [Obsolete]
        private bool _IfEnableLocating;

        [Obsolete]
        private bool _IfLocating;

        [Obsolete]
        public bool IfEnableLocating {
            get { return _IfEnableLocating; }
            set {
                Set(() => IfEnableLocating, ref _IfEnableLocating, value);
                _IfLocating = value;
            }
        }

        [Obsolete]
        private double _IsLocating;

        [Obsolete]
        public double LocatingHeight {
            get { return _IsLocating; }
            set { Set(() => LocatingHeight, ref _IsLocating, value); }
        }

        [Obsolete]
        private double _WidthLocating;

        [Obsolete]
        public double LocatingWidth {
            get { return _WidthLocating; }
            set { Set(() => LocatingWidth, ref _WidthLocating, value); }
        }

        private bool _IfAutoRotate;

        /// <summary>
        /// Init starts it from the toolbar toggle, or true when the button is absent. When set, the
        /// new element copies the rotation of the curve it meets, and Angle is not compared.
        /// </summary>
        public bool IfAutoRotate {
            get { return _IfAutoRotate; }
            set { Set(() => IfAutoRotate, ref _IfAutoRotate, value); }
        }

        private bool _IfAutoConnect;

        /// <summary>
        /// Init starts it from its toolbar toggle, with the same true fallback. Commit also needs a
        /// centred insert, or a matching angle, before it connects.
        /// </summary>
        public bool IfAutoConnect {
            get { return _IfAutoConnect; }
            set { Set(() => IfAutoConnect, ref _IfAutoConnect, value); }
        }

        #region 类别和族的选择记录
        /// <summary>
        /// The last real category. Reset's None never reaches it, so it carries the choice from one
        /// opening to the next.
        /// </summary>
        private MepCategory _Category1;
        [MethodImpl(MethodImplOptions.NoInlining)]
        private MepCategory SafeGetCategory1() {
            if (_Category1 == MepCategory.Duct ||
                _Category1 == MepCategory.Pipe ||
                _Category1 == MepCategory.CableTray ||
                _Category1 == MepCategory.Conduit) {
                return _Category1;
            } else {
                return MepCategory.Duct;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SafeSetCategory1(MepCategory value) {
            switch (value) {
                case MepCategory.Duct:
                case MepCategory.Pipe:
                case MepCategory.CableTray:
                case MepCategory.Conduit:
                    _Category1 = value;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 保存每个类别最后选中的族
        /// </summary>
        private readonly Dictionary<MepCategory, MepFamily> _CategoryToFamilyChoice;

        /// <summary>
        /// 保存每个族最后选中的管线类型，切换回该族时恢复之前选中的类型（如果它还有效）。
        /// </summary>
        private readonly Dictionary<MepFamily, MEPCurveType> _FamilyChoiceToMepCurveType;
        private readonly Dictionary<MepFamily, MEPSystemType> _FamilyChoiceToMepSystemType;
        #endregion
        #endregion

        #region 命令
        private RelayCommand<RoutedEventArgs> _NinePatchCheckedCmd;

        /// <summary>
        /// Commands are created on first access and cached, so the view always binds to the same
        /// instance.
        /// </summary>
        public RelayCommand<RoutedEventArgs> NinePatchCheckedCmd =>
            _NinePatchCheckedCmd ?? (_NinePatchCheckedCmd = new RelayCommand<RoutedEventArgs>(NinePatchChecked));

        private RelayCommand _CategoryChangedCmd;

        public RelayCommand CategoryChangedCmd =>
            _CategoryChangedCmd ?? (_CategoryChangedCmd = new RelayCommand(CategoryChanged));

        private RelayCommand _FamilyNameChangedCmd;

        public RelayCommand FamilyNameChangedCmd =>
            _FamilyNameChangedCmd ?? (_FamilyNameChangedCmd = new RelayCommand(FamilyChanged));

        /// <summary>
        /// The alignment comes from the clicked radio button's Tag. Clicks from other sources, or
        /// tags of another type, are ignored.
        /// </summary>
        private void NinePatchChecked(RoutedEventArgs e) {
            if (e.Source is System.Windows.Controls.RadioButton radioButton
                && radioButton.Tag is NinePatchWpfAlignment alignment) {
                SelectedInsertAlignment = alignment;
            }
        }

        /// <summary>
        /// Swaps the family list and the system-type list for the new category. Cable trays and
        /// conduits get a null system list. The remembered family is reused only if it is regular
        /// and present in the new list; otherwise the first family is used, which needs a non-empty
        /// list. Setting Family does not run FamilyChanged; Init calls it next, and the view's
        /// command runs it otherwise.
        /// </summary>
        private void CategoryChanged() {
            switch (Category) {
                case MepCategory.Duct:
                    MepSystemTypeItems = new List<MEPSystemType>(MechanicalSystemTypeItems);
                    FamilyItems = DuctFamilies;
                    break;
                case MepCategory.Pipe:
                    MepSystemTypeItems = new List<MEPSystemType>(PipingSystemTypeItems);
                    FamilyItems = PipeFamilies;
                    break;
                case MepCategory.CableTray:
                    MepSystemTypeItems = null;
                    FamilyItems = CableTrayFamilies;
                    break;
                case MepCategory.Conduit:
                    MepSystemTypeItems = null;
                    FamilyItems = ConduitFamilies;
                    break;
            }
            MepFamily family = _CategoryToFamilyChoice[Category];
            if (MepFamilyUtils.RegularFamilies.Contains(family) && FamilyItems.Contains(family)) {
                Family = family;
            } else {
                Family = FamilyItems.First();
            }
        }

        /// <summary>
        /// The order matters. The curve-type list is replaced first, so the MepCurveType setter
        /// maps into the new list. Remembered types are restored only while still valid. For duct
        /// and pipe the system-type list must hold at least one entry for the fallback. Sizes are
        /// then restored from the per-family dictionaries, and IsRound is recomputed from the
        /// chosen type.
        /// </summary>
        private void FamilyChanged() {
            MepCurveTypeItems = MepCurveTypeItemsDic[Family];
            if (MepFamilyUtils.RegularFamilies.Contains(Family)
                && _FamilyChoiceToMepCurveType.ContainsKey(Family)
                && _FamilyChoiceToMepCurveType[Family] != null
                && _FamilyChoiceToMepCurveType[Family].IsValidObject) {
                MepCurveType = _FamilyChoiceToMepCurveType[Family].HitElement(MepCurveTypeItems);
            } else {
                MepCurveType = MepCurveTypeItems.FirstOrDefault().HitElement(MepCurveTypeItems);
            }
            RaisePropertyChanged(nameof(MepCurveType));
            if (Category == MepCategory.Duct || Category == MepCategory.Pipe) {
                if (MepFamilyUtils.RegularFamilies.Contains(Family)
                    && _FamilyChoiceToMepSystemType.ContainsKey(Family)
                    && _FamilyChoiceToMepSystemType[Family] != null
                    && _FamilyChoiceToMepSystemType[Family].IsValidObject) {
                    MepSystemType = _FamilyChoiceToMepSystemType[Family].HitElement(MepSystemTypeItems);
                } else {
                    MepSystemType = MepSystemTypeItems.First().HitElement(MepSystemTypeItems);
                }
                RaisePropertyChanged(nameof(MepSystemType));
            }
            if (_FamilyChoiceToWidth.ContainsKey(Family)) {
                Width = _FamilyChoiceToWidth[Family];
            }
            if (_FamilyChoiceToHeight.ContainsKey(Family)) {
                Height = _FamilyChoiceToHeight[Family];
            }
            if (_FamilyChoiceToDiameter.ContainsKey(Family)) {
                Diameter = _FamilyChoiceToDiameter[Family];
            }
            SetToIsRoundInEvent();
        }
        #endregion

        /// <summary>
        /// The order matters. Levels and the reference level come first, then system types, gaps
        /// and the per-family curve-type lists. Only then is the category restored and
        /// CategoryChanged and FamilyChanged run, because FamilyChanged indexes
        /// MepCurveTypeItemsDic.
        /// </summary>
        protected override void Init() {
            IfAutoRotate = AutoRotateCmd.Button != null ? AutoRotateCmd.Button.Checked : true;
            IfAutoConnect = AutoConnectCmd.Button != null ? AutoConnectCmd.Button.Checked : true;
            LevelItems = new ObservableCollection<Level>(CreateVerticalCmd.LevelsInDoc);
            // The level element is replaced by the matching instance in LevelItems. This lets the
            // bound combo box select it.
            ReferLevel = Workspace.Doc.GetElement(CreateVerticalCmd.RefLevelId).HitElement(LevelItems) as Level;

            #region Init机械系统和管道系统
            MechanicalSystemTypeItems =
                new FilteredElementCollector(Workspace.Doc).OfClass(typeof(MechanicalSystemType)).Cast<MechanicalSystemType>().ToList();
            PipingSystemTypeItems =
                new FilteredElementCollector(Workspace.Doc).OfClass(typeof(PipingSystemType)).Cast<PipingSystemType>().ToList();
            #endregion Init机械系统和管道系统

            WidthGap = Workspace.GuiConfig.CreateVerticalWidthGap;
            HeightGap = Workspace.GuiConfig.CreateVerticalHeightGap;

            #region Init管线类型字典
            // Rebuilt on every Init, so curve types added to the document since the last opening
            // appear in the lists.
            foreach (MepFamily fml in MepFamilyUtils.RegularFamilies) {
                if (MepCurveTypeItemsDic.ContainsKey(fml)) {
                    MepCurveTypeItemsDic[fml] = MepFamilyUtils.GetMepCurveTypes(Workspace.Doc, fml, Workspace.App.Language);
                } else {
                    MepCurveTypeItemsDic.Add(fml, MepFamilyUtils.GetMepCurveTypes(Workspace.Doc, fml, Workspace.App.Language));
                }
            }
            #endregion Init管线类型字典

            Category = SafeGetCategory1();

            #region Init ReferElevation和相对偏距起点或终点
            // Defaults apply only while both elevations are near zero. With a level at 4 ft this
            // gives StartElevation 4 and EndElevation 4 plus the stroke buffer. Reset does not
            // clear the elevations, so later openings keep the previous range.
            if (EndElevation.IsAlmostZero() && StartElevation.IsAlmostZero()) {
                StartOffset = 0.0;
                EndOffset = _StrokeBuffer;   // 等于UnitMmToFt(2800.0)
            }
            #endregion Init ReferElevation和相对偏距起点或终点
            RoundMethod = Workspace.GuiConfig.CreateVerticalRoundMethod.ToEnum(SpacingMethod.Center, RoundMethodItems);
            RaisePropertyChanged(nameof(Init));
            CategoryChanged();
            FamilyChanged();
            RaisePropertyChanged(nameof(Init));
        }

        /// <summary>
        /// Clears the pick state and the selected level, and sets Category to None, which
        /// _Category1 ignores. The elevations are kept. RoundMethod is saved as text so that Init
        /// can parse it back.
        /// </summary>
        protected override void Reset() {
            InsertXYZ = null;
            ReferElem?.Dispose(); ReferElem = null;
            ReferLevel?.Dispose(); ReferLevel = null;
            Category = MepCategory.None;
            IsPickingRefer = false;
            IfAutoConnect = false;
            IfAutoRotate = false;
            Workspace.GuiConfig.CreateVerticalRoundMethod = RoundMethod.ToString();
        }

        /// <summary>
        /// Starts the pick/commit loop once the window has rendered.
        /// </summary>
        protected override void ContentRendered() {
            RaiseLoopCmd.Execute(null);
        }

        /// <summary>
        /// Aborting the running point pick makes PickMain receive PickingAborted, and PickMain then
        /// runs TryPickRefer.
        /// </summary>
        protected override void RaisePickRefer() {
            PickingTracker.AbortPicking();
        }

        /// <summary>
        /// 关闭时注销视图激活事件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Closed() {
            // The ViewActivated handler is removed through ExternalEventHelper, so it runs inside
            // a Revit API context.
            ExternalEventHelper.Invoke(uiApp => uiApp.ViewActivated -=
                    new EventHandler<Autodesk.Revit.UI.Events.ViewActivatedEventArgs>(CreateVerticalCmd.CreateVertical_OnViewActivated));
        }

        /// <summary>
        /// 核心方法
        /// </summary>
        /// <param name="uiApp"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void SingleLoop(UIApplication uiApp) {
            // Commit is attempted only when PickMain produced a point. A cancelled or aborted pick
            // leaves InsertXYZ null.
            TryPickMain(uiApp);
            if (InsertXYZ != null) {
                TryCommit(uiApp);
            }
        }

        /// <summary>
        /// 九宫格定位的偏移向量
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private XYZ NinePatchLocation(RectPosition location) {
            // Converts a nine-patch position into a plan offset built from the two gaps. With
            // WidthGap 0.5 and HeightGap 0.3, MinX_MaxY gives (-0.5, 0.3, 0). Any unlisted
            // position throws.
            switch (location) {
                case RectPosition.Center:
                    return new XYZ(0, 0, 0);
                case RectPosition.MinX_MinY:
                    return new XYZ(-WidthGap, -HeightGap, 0);
                case RectPosition.MinX:
                    return new XYZ(-WidthGap, 0, 0);
                case RectPosition.MinX_MaxY:
                    return new XYZ(-WidthGap, HeightGap, 0);
                case RectPosition.MaxX_MinY:
                    return new XYZ(WidthGap, -HeightGap, 0);
                case RectPosition.MaxX:
                    return new XYZ(WidthGap, 0, 0);
                case RectPosition.MaxX_MaxY:
                    return new XYZ(WidthGap, HeightGap, 0);
                case RectPosition.MinY:
                    return new XYZ(0, -HeightGap, 0);
                case RectPosition.MaxY:
                    return new XYZ(0, HeightGap, 0);
                default:
                    throw new InvalidOperationException();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void PickMain(UIApplication uiApp) {
            // The sketch plane exists only inside a transaction that the finally block always
            // rolls back, so the pick leaves no element in the model.
            CmdAid cmdAid = new CmdAid(uiApp);
            //首先赋值为空，以免Cancelled或Failed时使用的是最后一个成功或者失败的InsertXYZ
            InsertXYZ = null;

            CurrentPlanView = cmdAid.Doc.GetElement(CreateVerticalCmd.PlanViewId) as ViewPlan;
            using (Transaction trans = new Transaction(cmdAid.Doc, "临时工作平面")) {
                trans.Start();
                try {
                    do {
                        Repick = false;
                        // The work plane is built from the plan view's direction and origin. This
                        // keeps picked points on the plan's plane.
                        cmdAid.View.SketchPlane = SketchPlane.Create(cmdAid.Doc,
                            PlaneRevit.CreateByNormalAndOrigin(CurrentPlanView.ViewDirection, CurrentPlanView.Origin));
                        var planarPicker = new PointPicker(cmdAid.UiDoc)
                        {
                            Prompt = "单击“插入点”以插入立管(可按R键拾取参照管线)"
                        };
                        switch (planarPicker.Execute()) {
                            case PickerResult.Finished:
                                // A finished pick without a point loops and asks again.
                                InsertXYZ = planarPicker.PickedPoints.FirstOrDefault();
                                if (InsertXYZ != null) {
                                    Repick = false;
                                } else {
                                    Repick = true;
                                }
                                break;
                            case PickerResult.Cancelled: //这一种情况的处理非常必要
                            case PickerResult.Failed:
                                // Cancel or failure stops the outer loop and tells the view to
                                // close.
                                LoopNext = false;
                                Repick = false;
                                Messenger.Default.Send(MessageToken.CancelToView);
                                break;
                            case PickerResult.Continued:
                                Repick = true;
                                break;
                            case PickerResult.PickingAborted:
                                // The R key path: a reference curve is picked and the loop
                                // continues. Repick stays false, so this pick ends with InsertXYZ
                                // null, SingleLoop skips the commit and the next iteration picks a
                                // point again.
                                TryPickRefer(uiApp);
                                LoopNext = true;
                                break;
                            case PickerResult.Undoing:
                            case PickerResult.Redoing:
                                BreakAndReloopAsync();
                                break;
                            default:
                                break;
                        }
                    } while (Repick);
                } finally {
                    // Zoom corners are read before the rollback and reapplied after it. This way
                    // the view keeps the zoom the user had while picking.
                    var uiView = cmdAid.UiDoc.GetUiView(cmdAid.View);
                    var corners = uiView.GetZoomCorners();
                    trans.RollBack();
                    uiView.ZoomAndCenterRectangle(corners.First(), corners.Last());
                }
            }
        }

        /// <summary>
        /// 只要精确拾取，风管、管道、电缆桥架和线管皆可
        /// </summary>
        /// <param name="uiApp"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void PickRefer(UIApplication uiApp) {
            // The picker accepts only regular MEP curves, and the prompt asks for one of the same
            // category. Elements from linked models can be picked too, as PickedRegularMepAction
            // handles their transform.
            CmdAid cmdAid = new CmdAid(uiApp);
            LinkElemPicker isRegularMep = new LinkElemPicker(cmdAid.UiDoc)
            {
                Prompt = "拾取“同类别管线”，以作为属性参照",
            };
            isRegularMep.ElemPredicates.Add(ElementPredicates.IsRegularMep);

            do {
                switch (isRegularMep.Execute()) {
                    case PickerResult.Finished:
                        // A finished pick with no element asks again.
                        if (isRegularMep.PickedData.AllElemWraps.Count > 0) {
                            PickedRegularMepAction(isRegularMep, cmdAid.View.UpDirection);
                            Repick = false;
                        } else {
                            Repick = true;
                        }
                        break;
                    case PickerResult.Cancelled:
                    case PickerResult.Failed:
                        Repick = false;
                        break;
                    case PickerResult.Undoing:
                    case PickerResult.Redoing:
                        BreakAndReloopAsync();
                        break;
                    default:
                        // Any other result clears the reference, which also stops insulation and
                        // lining from being copied later.
                        ReferElem = null;
                        Repick = false;
                        break;
                }
            } while (Repick);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override sealed bool CanPickRefer() {
            // A reference pick can only start from inside a running main pick, and not while one
            // is already in progress.
            return !IsPickingRefer && IsPickingMain;
        }

        /// <summary>
        /// 从拾取的参照管线读取类别、族、类型、系统、标高、角度和尺寸
        /// </summary>
        /// <param name="picker"></param>
        /// <param name="direction">视图的向上方向</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PickedRegularMepAction(LinkElemPicker picker, XYZ direction) {
            // Copies category, family, type and system from the first picked curve. Type lookups
            // use ReferElem.Document, which for a linked element is the link's document. The
            // transform tf maps link coordinates into the host, and stays identity for host
            // elements.
            var elemWrap = picker.PickedData.AllElemWraps.First();
            ReferElem = elemWrap.Elem as MEPCurve;
            Transform tf = Transform.Identity;
            if (elemWrap.IsLinked) {
                tf = elemWrap.LinkInstanceWrap.TotalTransform;
            }
            Document doc = ReferElem.Document;
            Category = MepCategoryUtils.GetMepCategory(ReferElem);
            Family = MepFamilyUtils.FromString(ReferElem.GetMepCurveType().FamilyName);
            MepCurveType = doc.GetElement(ReferElem.GetTypeId()) as MEPCurveType;
            if (Category == MepCategory.Duct || Category == MepCategory.Pipe) {
                if (ReferElem.MEPSystem != null && ReferElem.MEPSystem.IsValidObject) {
                    MepSystemType = doc.GetElement(ReferElem.MEPSystem.GetTypeId())
                                      as MEPSystemType;
                }
            }

            #region 幕后重构StartElevation和EndElevation
            // The range is ordered first, so the adjustments below can treat StartElevation as the
            // lower end.
            if (StartElevation.GreaterThan(EndElevation)) {
                var swap = EndElevation;
                EndElevation = StartElevation;
                StartElevation = swap;
            }
            #endregion 幕后重构StartElevation和EndElevation

            // A horizontal reference moves the nearer end of the range to its midpoint height.
            // With start 0 and end 10: z = 3 sets start to 3, z = 7 sets end to 7, z = 12 sets end
            // to 12 and z = -2 sets start to -2.
            if (tf.OfVector(ReferElem.GetDirectionVector()).IsHorizontal()) {
                double z = tf.OfPoint(ReferElem.Midpoint()).Z;
                //(StartElevation, EndElevation)是开区间
                if (!z.GreaterThan(StartElevation)) {
                    StartElevation = z;
                }else if (!z.LessThan(EndElevation)) {
                    EndElevation = z;
                }else{
                    //参照标高落在区间内时，替换距离更近的一端
                    double delta0 = Math.Abs(z - StartElevation);
                    double delta1 = Math.Abs(z - EndElevation);
                    if (delta0.GreaterThan(delta1)) {
                        EndElevation = z;
                    }else{
                        StartElevation = z;
                    }
                }
            } else {
                // A sloped or vertical reference supplies both ends: its lower end's Z becomes the
                // start and its higher end's Z the end.
                var lowerHigher = ReferElem.GetLowerHigherEnd(tf);
                StartElevation = lowerHigher.First.Z;
                EndElevation = lowerHigher.Second.Z;
            }

            #region 幕后重构Angle
            // A non-round reference sets Angle only when it is vertical or self-orthogonal;
            // otherwise Angle keeps its value. A round reference always resets Angle to zero.
            if (!ReferElem.IsRound()) {         // 非圆管才有Angle
                var mepCenterLineDirection = tf.OfVector(ReferElem.GetDirectionVector());
                if (mepCenterLineDirection.IsVertical() || ReferElem.IsSelfOrthogonal(tf)) {
                    Angle = CreateVerticalUiUtil.GetReferAngle(ReferElem, direction, tf);
                }
            } else {
                Angle = 0;
            }
            #endregion 幕后重构Angle

            #region 幕后重构Diameter、Width、Height
            // These go through the setters, so the sizes are also stored for the family just
            // copied from the reference.
            if (ReferElem.IsRound()) {
                Diameter = ReferElem.Diameter;
            } else {
                Width = ReferElem.Width;
                Height = ReferElem.Height;
            }
            #endregion 幕后重构Diameter、Width、Height
        }

        /// <summary>
        /// 检查输入后在插入点创建立管，并按设置与射线命中的管线连接
        /// </summary>
        /// <param name="uiApp"></param>
        /// <param name="trans"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Commit(UIApplication uiApp, Transaction trans)
        {
            // Checks run in order: elevation range, minimum length, angle range, category, family,
            // curve type, then system type for duct and pipe. Each failure shows a dialog and
            // returns without creating anything.
            CmdAid cmdAid = new CmdAid(uiApp);
            Document doc = cmdAid.Doc;
            if (InsertXYZ == null || !LoopNext) { return; }
            if (EndElevation.LessThan(-_OffsetRange)
                || EndElevation.GreaterThan(_OffsetRange)
                || StartElevation.LessThan(-_OffsetRange)
                || StartElevation.GreaterThan(_OffsetRange)) {
                TaskDialog.Show(Locale.Application.AppName, $"请输入 {-9144000.0 - ReferElevation:F0} mm ~ {9144000.0 + ReferElevation:F0} mm 之间的值。");
                return;
            }
            if (Math.Abs(StartElevation - EndElevation).LessThan(_OffsetTolerance)) {
                TaskDialog.Show(Locale.Application.AppName, $"起点与终点的偏移值太过接近。");
                return;
            }
            if (Angle.LessThan(-_2Pi) || Angle.GreaterThan(_2Pi)) {
                TaskDialog.Show(Locale.Application.AppName, $"请输入 -360°~+360° 的角度值。");
                return;
            }
            #region 检查类别、族和类型
            if (Category != MepCategory.Duct
                && Category != MepCategory.Pipe
                && Category != MepCategory.CableTray
                && Category != MepCategory.Conduit
                ) {
                TaskDialog.Show(Locale.Application.AppName, "类别错误");
                return;
            }
            if (!MepFamilyUtils.RegularFamilies.Contains(Family)) {
                TaskDialog.Show(Locale.Application.AppName, $"族错误：{Family.ToString()}");
                return;
            }
            if (MepCurveType == null || !MepCurveType.IsValidObject) {
                TaskDialog.Show(Locale.Application.AppName, "管线类型错误");
                return;
            }
            if (Category == MepCategory.Duct || Category == MepCategory.Pipe) {
                if (MepSystemType == null || !MepSystemType.IsValidObject) {
                    TaskDialog.Show(Locale.Application.AppName, "管线系统类型错误");
                    return;
                }
            }
            #endregion
            // Ordering here guarantees the creation helpers always receive the lower elevation as
            // the start.
            if (StartElevation.GreaterThan(EndElevation)) {       // 确保起点比终点低
                var swap = EndElevation;
                EndElevation = StartElevation;
                StartElevation = swap;
            }
            trans.SetName("创建立管");
            // Only hits on a curve's centre line are kept. They are sorted by the plan-view
            // comparer, and the first one is the candidate to connect to.
            var hitResults = CreateVerticalUiUtil.RayHitResults(InsertXYZ, Category, CurrentPlanView).Where(IfHitCenterLine).ToList();
            hitResults.Sort(new CreateVerticalUiUtil.HitResultComparer(CurrentPlanView));
            if (hitResults.Count > 0) {
                MEPCurve elem = doc.GetElement(hitResults.First().ElementId) as MEPCurve;
                // A hit of another category is never connected. It is still passed along, so
                // auto-rotate can copy its rotation.
                if (Category == MepCategoryUtils.GetMepCategory(elem)) {
                    // Round curves ignore Angle, so a same-category hit connects only when
                    // auto-connect is on and the insert is centred.
                    if (IsRound) {
                        if (IfAutoConnect && SelectedInsertAlignment == NinePatchWpfAlignment.Center) {
                            ConnectCase(uiApp, trans, hitResults.First());
                        } else {
                            DisconnectCase(uiApp, trans);
                        }
                    } else {
                        if (IfAutoRotate) {
                            if (IfAutoConnect && SelectedInsertAlignment == NinePatchWpfAlignment.Center) {
                                ConnectCase(uiApp, trans, hitResults.First());
                            } else {
                                DisconnectCase(uiApp, trans, elem);
                            }
                        } else {
                            // Without auto-rotate, the user angle must line up with the hit curve.
                            // For example, Angle = π/2 turns BasisY into (-1, 0, 0); that
                            // direction is parallel to a curve whose front runs along X, and
                            // perpendicular to one running along Y, so either case connects.
                            XYZ rotated = Transform.CreateRotation(XYZ.BasisZ, Angle).OfVector(XYZ.BasisY);
                            XYZ selfDir = elem.GetSelfDirection(RevitOrient.Front);
                            if (IfAutoConnect) {
                                if (RevitCommon.XyzExtensions.IsParallelTo(selfDir, rotated) || RevitCommon.XyzExtensions.IsPerpendicularTo(selfDir, rotated)) {
                                    ConnectCase(uiApp, trans, hitResults.First());
                                } else {
                                    DisconnectCase(uiApp, trans);
                                }
                            } else {
                                DisconnectCase(uiApp, trans);
                            }
                        }
                    }
                } else {
                    DisconnectCase(uiApp, trans, elem);
                }
            } else {
                DisconnectCase(uiApp, trans);
            }
        }

        /// <summary>
        /// 创建立管但不与其他管线连接
        /// </summary>
        /// <param name="uiApp"></param>
        /// <param name="trans"></param>
        /// <param name="disconnected">启用自动旋转时，新立管复制其旋转；可为null</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private MEPCurve DisconnectCase(UIApplication uiApp, Transaction trans, MEPCurve disconnected = null) {
            // Creates the element by category between the two elevations on ReferLevel. It then
            // sizes it and turns it square to the view. Next it rotates it by Angle about
            // InsertXYZ and shifts it by the nine-patch offset. It also commits the transaction
            // passed in, and ConnectCase relies on that.
            Document doc = uiApp.ActiveUIDocument.Document;
            XYZ rightForward = CurrentPlanView.RightDirection;
            XYZ upForward = CurrentPlanView.UpDirection;
            MEPCurve elemNew;
            switch (Category) {
                case MepCategory.Duct:
                    trans.SetName("创建立管：风管");
                    elemNew = CreateVerticalUiUtil.CreateDuct(doc, MepCurveType, MepSystemType,
                        InsertXYZ, StartElevation, EndElevation, ReferLevel);
                    break;
                case MepCategory.Pipe:
                    trans.SetName("创建立管：管道");
                    elemNew = CreateVerticalUiUtil.CreatePipe(doc, MepCurveType, MepSystemType,
                        InsertXYZ, StartElevation, EndElevation, ReferLevel);
                    break;
                case MepCategory.CableTray:
                    trans.SetName("创建立管：电缆桥架");
                    elemNew = CreateVerticalUiUtil.CreateCableTray(doc, MepCurveType,
                        InsertXYZ, StartElevation, EndElevation, ReferLevel);
                    break;
                case MepCategory.Conduit:
                    trans.SetName("创建立管：线管");
                    elemNew = CreateVerticalUiUtil.CreateConduit(doc, MepCurveType,
                        InsertXYZ, StartElevation, EndElevation, ReferLevel);
                    break;
                default:
                    throw new NotSupportedException("不支持的类别：" + Category.ToString());
            }
            // Round elements take Diameter; all others take Width and Height.
            if (elemNew.IsRound()) {
                elemNew.SetDiameter(Diameter);
            } else {
                elemNew.SetWidth(Width);
                elemNew.SetHeight(Height);
            }
            CreateVerticalUiUtil.RotateToViewOrthogonal(elemNew, upForward);
            CreateVerticalUiUtil.Rotate(elemNew, Angle, InsertXYZ);
            // Exterior is used whenever the round spacing choice is disabled, that is, for
            // non-round curves or a centred insert.
            SpacingMethod spacingMethod = IfEnableRoundMethod ? RoundMethod : SpacingMethod.Exterior;
            XYZ moveWH2 = CreateVerticalUiUtil.CalcNinePatchMove2(elemNew, rightForward, upForward, WidthGap, HeightGap, SelectedInsertAlignment, spacingMethod);
            ElementTransformUtils.MoveElement(doc, elemNew.Id, moveWH2);
            // Auto-rotate overrides the earlier rotations by copying the rotation of the given
            // curve, when one was passed and is still valid.
            if (IfAutoRotate && disconnected != null && disconnected.IsValidObject) {
                elemNew.CopySelfRotation(disconnected);
            }

            #region 设置新建立管的保温层和衬里属性
            // Insulation and lining are copied only when the reference has exactly the same
            // runtime type. A Pipe reference, for example, does not affect a new Duct.
            if (ReferElem != null && elemNew.GetType() == ReferElem.GetType()) {
                elemNew.CopyInsulation(ReferElem);
                elemNew.CopyLining(ReferElem);
            }
            #endregion 设置新建立管的保温层和衬里属性

            #region 检查新建立管在当前视图中是否可见
            // A collector scoped to the active view returns only elements visible there. If the
            // new element is missing from it, the user is warned but the element is kept.
            var visibleElemIds = new FilteredElementCollector(uiApp.ActiveUIDocument.Document,
                                                uiApp.ActiveUIDocument.ActiveGraphicalView.Id).
                                                OfClass(elemNew.GetType()).
                                                OfCategory(elemNew.GetBuiltInCategory()).
                                                ToElementIds();
            if (!visibleElemIds.Contains(elemNew.Id)) {
                TaskDialog.Show(Locale.Application.AppName, "新建的立管在当前视图中不可见，请检查视图深度和可见性设置。");
            }
            #endregion 检查新建立管在当前视图中是否可见
            // After a successful commit, a pipe's nominal diameter is written back to Diameter.
            // The UI then shows the size the created pipe actually has.
            if (trans.Commit() == TransactionStatus.Committed && elemNew is Pipe) {
                Diameter = (elemNew as Pipe).GetDiameter(SizeType.Nominal);
            }

            return elemNew;
        }

        /// <summary>
        /// 创建立管，并在其标高范围覆盖命中管线时与之连接
        /// </summary>
        /// <param name="uiApp"></param>
        /// <param name="trans"></param>
        /// <param name="hitResult">射线命中的管线</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConnectCase(UIApplication uiApp, Transaction trans, RevitCommon.RayHitResult hitResult) {
            // Finds where a vertical line through the hit point meets the hit curve. Half the
            // curve's outside section size is used as its radius. If the curve with that radius
            // lies entirely outside the range, only a new element is created. Example: with range
            // 0 to 10 and radius 0.5, a meeting height of 12 gives 11.5 > 10 and no connection,
            // while 10.3 gives 9.8 and a connection.
            Document doc = uiApp.ActiveUIDocument.Document;
            MEPCurve disconnected = (MEPCurve)doc.GetElement(hitResult.ElementId);
            Line line = disconnected.GetLine();
            var faceNormal = XYZ.BasisZ;
            var lineDirectionVector = disconnected.GetDirectionVector();
            var sectionSizeOutside = disconnected.GetSectionSize(faceNormal, lineDirectionVector.CrossProduct(faceNormal), SizeType.Outside);
            double disconnectedRadius = sectionSizeOutside.Item1 / 2;
            var overlappedPoints = Line.CreateUnbound(hitResult.HitPoint, XYZ.BasisZ).GetOverlappedPoints(line);
            XYZ stressed = overlappedPoints.First;
            // Takes the lower and upper bounds regardless of order, even though Commit has already
            // ordered the two elevations.
            double start = EndElevation <= StartElevation ? EndElevation : StartElevation;
            double end = EndElevation <= StartElevation ? StartElevation : EndElevation;
            if ((stressed.Z + disconnectedRadius).LessThan(start) ||
                (stressed.Z - disconnectedRadius).GreaterThan(end)) {
                var elemNew = DisconnectCase(uiApp, trans, null);
                if (IfAutoRotate) {
                    // DisconnectCase has already committed the transaction, so it is started again
                    // when HasStarted reports false before the rotation is copied.
                    if (!trans.HasStarted()) { trans.Start(); }
                    elemNew.CopySelfRotation(disconnected);
                    return;
                }
            } else {
                var connected = DisconnectCase(uiApp, trans, null);
                if (!trans.HasStarted()) { trans.Start("连接立管"); }
                if (IfAutoRotate) { connected.CopySelfRotation(disconnected); }
                // Regenerating refreshes the new element's geometry before fittings are placed
                // between it and the hit curve.
                doc.Regenerate();
                try {
                    // Connection failures become dialogs instead of propagating, and the new
                    // element stays in place. One case is recognised only by the text of its
                    // exception message.
                    var fittings = new[] { disconnected, connected }.Connect(Math.PI / 2);
                } catch (AlreadyConnectedException) {
                    TaskDialog.Show(Locale.Application.AppName, "请勿重复连接");
                } catch (NotOrthogonalException) {
                    TaskDialog.Show(Locale.Application.AppName, "非圆不正交的管线之间无法创建连接管");
                } catch (Exception ex) when (ex.Message.Contains("不能") && ex.Message.Contains("重合")) {
                    TaskDialog.Show(Locale.Application.AppName, "不能连接重合的管线");
                } catch (FailedInsertCableTrayFittingException fie) {
                    TaskDialog.Show(Locale.Application.AppName, "创建桥架管件失败，请确保桥架的布管设置和空间关系正确：" + fie.Message);
                } catch (FailedInsertMepFittingException fie) {
                    TaskDialog.Show(Locale.Application.AppName, "创建管件失败，请确保管线的布管设置和空间关系正确：" + fie.Message);
                }
            }
        }

        protected override void HandleMsg(MessageToken mt) {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void HandleKeyUp(KeyEventArgs e) {
            // Every key-up is marked handled. Only R triggers an action: it starts a reference
            // pick through RaisePickReferCmd.
            e.Handled = true;
            switch (e.KeyData) {
                case Keys.R:
                    HandleRKeyUp(e);
                    break;
                default:
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleRKeyUp(KeyEventArgs a) {
            // Repeats the key check, so the method does nothing when called with any key other
            // than R.
            if (a.KeyData == Keys.R) {
                RaisePickReferCmd.Execute(null);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IfHitCenterLine(RevitCommon.RayHitResult hitResult) {
            return CreateVerticalUiUtil.IfHitCenterLine(hitResult, CurrentPlanView);
        }
    }
}
