/*
 * A WPF dialog where the user picks which categories count as main elements and which count as
 * obstacles, and that turns those picks into Revit element filters. The two ObservableCollections
 * start with every option selected and are edited through the window's bindings. The OK command is
 * enabled only while both lists are non-empty, and OK or Cancel closes the dialog by setting
 * DialogResult. After that, a caller can pass either list to the public static GetPredicate, which
 * ORs together one filter per picked label.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Common;
using GalaSoft.MvvmLight.CommandWpf;
using JetBrains.Annotations;
using RevitCommon;
using UiCommon;

namespace MainUi.OffsetSaddleBend
{
    /// <summary>
    /// CategorySettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CategorySettingWindow : NaiveWindowBase
    {
        /// <summary>
        /// Display labels that double as keys: the item lists hold these strings and the private
        /// GetPredicate switches on them, so a label change must match both.
        /// </summary>
        public const string DUCT = "风管";
        public const string PIPE = "管道";
        public const string CABLE_TRAY = "电缆桥架";
        public const string CONDUIT = "线管";
        public const string STRUCTURAL_FRAMING = "梁";
        public const string COLUMN = "柱";
        public const string WALL = "墙";
        public const string FLOOR = "楼板";

        /// <summary>
        /// Exact-type filters, used when a category is picked on the main side; the obstacle side
        /// uses broader ElementPredicates checks for the same four categories.
        /// </summary>
        protected static readonly Predicate<Element> DUCT_PREDICATE = elem => elem is Duct;
        protected static readonly Predicate<Element> PIPE_PREDICATE = elem => elem is Pipe;
        protected static readonly Predicate<Element> CABLE_TRAY_PREDICATE = elem => elem is CableTray;
        protected static readonly Predicate<Element> CONDUIT_PREDICATE = elem => elem is Conduit;
        protected static readonly Predicate<Element> STRUCTURAL_FRAMING_PREDICATE = ElementPredicates.IsStructuralFraming;
        protected static readonly Predicate<Element> COLUMN_PREDICATE = ElementPredicates.IsColumn;
        protected static readonly Predicate<Element> WALL_PREDICATE = ElementPredicates.IsNotCurtainWall;
        protected static readonly Predicate<Element> FLOOR_PREDICATE= ElementPredicates.IsFloorOrSlabEdge;

        #region 属性

        public static readonly DependencyProperty MainCategoryTextProperty = DependencyProperty.Register(
            nameof(MainCategoryText), typeof (string), typeof (CategorySettingWindow),
            new PropertyMetadata(string.Empty));

        /// <summary>
        /// The full-width colon suffix is added only when the value is set through this CLR setter;
        /// WPF bindings and styles write the dependency property directly and skip it.
        /// </summary>
        public string MainCategoryText
        {
            get { return (string) GetValue(MainCategoryTextProperty); }
            set
            {
                // A value ending in either colon form is stored unchanged; otherwise "风管" becomes
                // "风管：".
                if (!(value.EndsWith(":") | value.EndsWith("：")))
                    value += "：";
                SetValue(MainCategoryTextProperty, value);
            }
        }

        /// <summary>
        /// Main elements can only be the four linear MEP categories, while obstacles add the four
        /// building categories; the "梁", "柱", "墙" literals equal STRUCTURAL_FRAMING, COLUMN and
        /// WALL, so they hit the matching switch cases.
        /// </summary>
        private static readonly ReadOnlyCollection<string> MainCategoryItemsInternal= new ReadOnlyCollection<string>(new List<string> {DUCT, PIPE, CABLE_TRAY, CONDUIT});
        private static readonly ReadOnlyCollection<string> ObstCategoryItemsInternal= new ReadOnlyCollection<string>(new List<string>{DUCT, PIPE, CABLE_TRAY, CONDUIT,"梁","柱","墙", FLOOR});
        [NotNull] public static ReadOnlyCollection<string> MainCategoryItems => MainCategoryItemsInternal;
        [NotNull] public static ReadOnlyCollection<string> ObstCategoryItems => ObstCategoryItemsInternal;

        /// <summary>
        /// Each selection starts with every option ticked, so an untouched dialog filters for every
        /// offered category.
        /// </summary>
        private readonly ObservableCollection<string> selectedMain=new ObservableCollection<string>{DUCT, PIPE, CABLE_TRAY, CONDUIT};
        private readonly ObservableCollection<string> selectedObst=new ObservableCollection<string>{DUCT, PIPE, CABLE_TRAY, CONDUIT,"梁","柱","墙", FLOOR};

        [NotNull]
        public ObservableCollection<string> SelectedMain => selectedMain;
        [NotNull]
        public ObservableCollection<string> SelectedObst => selectedObst;

        public static readonly DependencyProperty DisplayObstProperty= DependencyProperty.Register(nameof(DisplayObst), typeof (bool), typeof (CategorySettingWindow), new PropertyMetadata(false));

        public bool DisplayObst
        {
            get { return (bool) GetValue(DisplayObstProperty); }
            set { SetValue(DisplayObstProperty, value); }
        }

        private RelayCommand okCmd;
        private RelayCommand cancelCmd;

        /// <summary>
        /// Both commands are created lazily on first access and cached, so bindings and the key
        /// handler share one instance.
        /// </summary>
        public RelayCommand OkCmd => okCmd ?? (okCmd = new RelayCommand(Ok, CanOk, false));
        public RelayCommand CancelCmd => cancelCmd ?? (cancelCmd = new RelayCommand(Cancel, false));

        private void Ok()
        {
            DialogResult = true;
        }

        /// <summary>
        /// Keeps OK disabled until at least one main and one obstacle category are ticked.
        /// </summary>
        private bool CanOk()
        {
            return SelectedMain.Any() && SelectedObst.Any();
        }

        private void Cancel()
        {
            DialogResult = false;
        }

        #endregion


        public CategorySettingWindow()
        {
            InitializeComponent();
        }


        protected override void ThisHook_KeyUp(KeyEventArgs e)
        {
            // Every key-up is marked handled, not only Escape and Enter.
            e.Handled = true;
            
            if (e.KeyData == Keys.Escape)
            {
                CancelCmd.Execute(null);
            }
            else if (e.KeyData == Keys.Enter)
            {
                OkCmd.Execute(null);
            }
        }
        /// <summary>
        /// Builds one filter from a set of labels. For example, {DUCT, WALL} with ifObst true gives
        /// IsOfMechanical OR IsNotCurtainWall.
        /// </summary>
        public static Predicate<Element> GetPredicate(IEnumerable<string> categories, bool ifObst)
        {
            categories.AssertNotNull(nameof(categories));
            // Starting from null, each label's predicate is folded in with Or, so an element
            // passes if any picked category matches.
            if (categories.Any())
            {
                Predicate<Element> pred = null;
                foreach (string str in categories)
                    pred = pred.Or(GetPredicate(str, ifObst));
                return pred;
            }

            // An empty set is not treated as "nothing selected": it yields a filter that accepts
            // every element.
            return elem => true;
        }

        /// <summary>
        /// Maps one label to its filter; ifObst only affects the four MEP labels.
        /// </summary>
        private static Predicate<Element> GetPredicate(string ctgrStr, bool ifObst)
        {
            ctgrStr.AssertNotNullOrWhiteSpace(nameof(ctgrStr));
            switch (ctgrStr)
            {
                case DUCT:
                    // On the obstacle side a duct label uses the mechanical-category check, not
                    // the Duct type check.
                    return ifObst ? (Predicate<Element>)ElementPredicates.IsOfMechanical : DUCT_PREDICATE;
                case PIPE:
                    return ifObst? (Predicate<Element>) ElementPredicates.IsOfPlumbing: PIPE_PREDICATE;
                case CABLE_TRAY:
                    return ifObst ? (Predicate<Element>)ElementPredicates.IsOfCableTray: CABLE_TRAY_PREDICATE;
                case CONDUIT:
                    return ifObst ? (Predicate<Element>)ElementPredicates.IsOfConduit: CONDUIT_PREDICATE;
                // Structural, column, wall and floor labels give the same filter on either side.
                case "梁":
                    return STRUCTURAL_FRAMING_PREDICATE;
                case "柱":
                    return COLUMN_PREDICATE;
                case "墙":
                    return WALL_PREDICATE;
                case FLOOR:
                    return FLOOR_PREDICATE;
                // Any string outside the eight labels throws, so callers must pass the exact
                // constant values.
                default:
                    throw new ArgumentOutOfRangeException(nameof(ctgrStr), ctgrStr, "图元类别字符串错误");
            }
        }
    }
}
