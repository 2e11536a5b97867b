/*
 * Holds process-wide values for the Revit add-in: the Revit API version, fixed names and
 * identifiers for styles, schemas, views, data storage and a parameter group, and two pieces of
 * mutable state, the result pane visibility and a batch-update flag. Every member is static. The
 * fixed values come from static readonly fields set once at type initialization, and AppPathUtils
 * reads RevitVersion to name its per-version folders.
 */
using System;

using System.Collections.Generic;

using System.Runtime.CompilerServices;

using Autodesk.Revit.UI;

using Common;



namespace AppContext
{
    /// <summary>
    /// 提供集中管理全局变量
    /// 软件发布后不允许修改常量
    /// </summary>
    public static class Global
    {
        #region Const
        /// <summary>
        /// Revit接口的版本
        /// </summary>
        public static int RevitVersion { get => 2019; }

        /// <summary>
        /// Visibility flags keyed by dockable pane. Only the DetectPaneId key is read or written,
        /// and only through ResultPaneVisible.
        /// </summary>
        private static readonly Dictionary<DockablePaneId, bool> _showResultDict = new Dictionary<DockablePaneId, bool>();
        /// <summary>
        /// 是否显示碰撞面板
        /// </summary>
        public static bool ResultPaneVisible
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // TryGetValue leaves visable false when nothing has been stored, so the pane
                // counts as hidden until the setter has run once.
                _showResultDict.TryGetValue(DetectPaneId, out bool visable);
                return visable;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The indexer adds the entry or overwrites it, so repeated sets keep the
                // dictionary at a single entry.
                _showResultDict[DetectPaneId] = value;
            }
        }
        /// <summary>
        /// 选择结果过滤名称，临时视图中使用的名称
        /// 缓冲视图选择结果时使用的名称
        /// 使用%包围，是视图或过滤名称中使用以达到隐藏的目的
        /// </summary>        
        [Obsolete("不再需要选择过滤器记录当前选择结果，为了避免过滤下拉列表中出现，还是保留了此名称，以后的版本中会去除。")]
        public static string CurrentSelectionFilter { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "%管综分析-临时选择图元%"; } }

        /// <summary>
        /// 直接生成洞口临时规则
        /// </summary>
        public static string OpeningTempRuleName { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "直接生成洞口临时规则"; } }

        /// <summary>
        /// 正在批量更新
        /// </summary>
        private static bool _isUpdating;
        /// <summary>
        /// 是否正在批量更新
        /// </summary>
        public static bool IsUpdating
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _isUpdating;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Only stores the value. It starts false, and nothing in this class reacts when it
                // changes.
                _isUpdating = value;
            }
        }

#pragma warning disable CS1591 // 缺少对公共可见类型或成员的 XML 注释
        public static DockablePaneId DetectPaneId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _detectPaneId;
            }
        }
        public static string HighlightStyleName { [MethodImpl(MethodImplOptions.NoInlining)] get => _highlightStyleName; }
        public static string IntersectionStyleName { [MethodImpl(MethodImplOptions.NoInlining)] get => _intersectionStyleName; }
        public static string HighlightSchemaName { [MethodImpl(MethodImplOptions.NoInlining)] get { return _highlightSchemaName; } }
        public static string IntersectionSchemaName { [MethodImpl(MethodImplOptions.NoInlining)] get { return _intersectionSchemaName; } }
        public static string RayCastHitViewName { [MethodImpl(MethodImplOptions.NoInlining)] get { return _rayCastHitViewName; } }
        public static string DocInfoDataStorageName { [MethodImpl(MethodImplOptions.NoInlining)] get { return _docInfoDataStorageName; } }
        public static Guid AppGuid { [MethodImpl(MethodImplOptions.NoInlining)] get { return _appGuid; } }
        public static string ExportCaptureViewName { [MethodImpl(MethodImplOptions.NoInlining)] get { return _exportCaptureViewName; } }
        public static string ParameterGroupOpening { [MethodImpl(MethodImplOptions.NoInlining)] get { return _parameterGroupOpening; } }

        /// <summary>
        /// Static readonly fields are set in declaration order when the type is first used. The
        /// getters above read them at call time, so declaring the fields after the properties never
        /// yields unset values.
        /// </summary>
        private static readonly DockablePaneId _detectPaneId = new DockablePaneId(new Guid("38B40B67-B6A2-437E-BCF0-E77F6444F31B"));
        private static readonly string _highlightStyleName = "Naive_Highlight_Style";
        private static readonly string _intersectionStyleName = "Naive_Intersection_Style";
        private static readonly string _highlightSchemaName = "Naive_Highlight_Schema";
        private static readonly string _intersectionSchemaName = "Naive_Intersection_Schema";
        /// <summary>
        /// Each getter above returns these exact strings and GUIDs, so changing a literal changes
        /// what every caller receives.
        /// </summary>
        private static readonly string _rayCastHitViewName = "naive_ray_cast_hit_view(DO_NOT_REMOVE_OR_MODIFY)";
        private static readonly string _docInfoDataStorageName = "DocInfoDataStorage";
        private static readonly Guid _appGuid = new Guid("12330FA1-E100-438F-9A79-9A1A4052DEF1");
        private static readonly string _exportCaptureViewName = "管综易导出报告带剖切截图视图";
        private static readonly string _parameterGroupOpening = "SOLDARIX_Opening";
#pragma warning restore CS1591 // 缺少对公共可见类型或成员的 XML 注释


        #endregion Const
    }
}
