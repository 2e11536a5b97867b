/*
 * Keeps a process-wide cache of rule filter models read from the .filter files in the
 * application's filters folder, held both as a set and in a name map with case-insensitive lookup.
 * Loading is lazy: the static constructor tries once, and every member that reads the cache calls
 * EnsureLoaded, which reruns Load until one run has finished without throwing. Callers get fresh
 * RuleFilter wrappers from GetAllRuleFilters or GetProjectFilters and test them with the
 * IsFilterMatch overloads, whose all-versus-any behaviour is switched by one shared flag.
 * AppendRuleFilters and RemoveRuleFilters push changes back into the cache, while project filters
 * come from a Revit document and are not cached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Common;
using RevitCommon;
using Autodesk.Revit.DB;

namespace Detection
{
    /// <summary>
    /// 规则过滤器管理器。
    /// </summary>
    public static class RuleFilterManager
    {
        // 规则过滤器模型名称与实例映射表。
        private static readonly IDictionary<string, ParameterFilterElementModel> _nameRuleFilterModelMap =
            new Dictionary<string, ParameterFilterElementModel>( StringComparer.OrdinalIgnoreCase );

        /// <summary>
        /// Holds the same models as the name map; the two are cleared together in Load and updated
        /// together by AppendRuleFilters and RemoveRuleFilters, and membership follows the model
        /// type's own equality.
        /// </summary>
        private static readonly ISet<ParameterFilterElementModel> _cachedRuleFilterModels =
            new HashSet<ParameterFilterElementModel>();

        /// <summary>
        /// Set only at the end of a Load that got through every file; until then EnsureLoaded keeps
        /// calling Load.
        /// </summary>
        private static bool _isLoaded;

        /// <summary>
        /// 是否将该应用所有类型的过滤器视为分类族都匹配。
        /// </summary>
        private static bool _allCategoriesMatchKindFamily;

        /// <summary>
        /// A missing filters folder on first use of this class leaves the caches unloaded, and
        /// later calls retry the load.
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        static RuleFilterManager()
        {
            _isLoaded = false;
            try
            {
                // Only the missing-folder exception is caught; any other failure while reading
                // files escapes the type initializer, and the runtime then treats the class as
                // unusable for the rest of the process.
                EnsureLoaded();
            }
            catch ( InvalidOperationException )
            {
                // 文件夹不存在时，稍后调用会重新加载。
            }
        }

        /// <summary>
        /// Shared switch read by all four IsFilterMatch overloads at each call: true routes to
        /// RuleCategoryManager.IsAllCategoriesMatch, false to IsAnyCategoryMatch, so changing it
        /// alters later results for the same filter.
        /// </summary>
        public static bool AllCategoriesMatchKindFamily
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get { return _allCategoriesMatchKindFamily; }
            [MethodImpl( MethodImplOptions.NoInlining )]
            set { _allCategoriesMatchKindFamily = value; }
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        private static void EnsureLoaded()
        {
            // Once a load has succeeded this returns at once, so later changes in the folder are
            // picked up only by calling Load directly.
            if ( _isLoaded )
            {
                return;
            }

            Load();
        }

        /// <summary>
        /// 获取所有规则过滤器模型。
        /// </summary>
        public static ISet<ParameterFilterElementModel> AllRuleFilterModels
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get
            {
                // The live cache set is returned, not a copy, so a caller that modifies it also
                // changes what the manager holds.
                EnsureLoaded();
                return _cachedRuleFilterModels;
            }
        }

        /// <summary>
        /// 获取规则过滤器集合。
        /// </summary>
        /// <returns></returns>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static ISet<RuleFilter> GetAllRuleFilters()
        {
            // A new set of new wrappers on each call, so flags such as IsSelected set on earlier
            // results are not kept; because RuleFilter equality is by name, models whose names
            // compare equal yield one entry.
            var ruleFilters = new HashSet<RuleFilter>();

            foreach ( var ruleFilterModel in AllRuleFilterModels )
            {
                ruleFilters.Add( RuleFilter.Create( ruleFilterModel ) );
            }

            return ruleFilters;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public static IList<FilterKind> GetRuleKinds( DetectType ruleType, KindRank kindRank )
        {
            var ruleKinds = new List<FilterKind>();
            
            // 规则过滤器集合
            ISet<RuleFilter> ruleFilters = GetAllRuleFilters();
			
            // Iteration follows the hash set, so the resulting list has no defined order.
            foreach ( var filterKind in ruleFilters )
            {
                if ( IsFilterMatch( filterKind, ruleType, kindRank ) )
                {
                    // 添加规则过滤器
                    var ruleKind = new FilterKind( filterKind.Name );

                    ruleKinds.Add( ruleKind );
                }
            }

            return ruleKinds;
        }

        /// <summary>
        /// 通过规则过滤器名称获取模型。
        /// </summary>
        /// <param name="name">规则过滤器名称。</param>
        /// <returns></returns>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static ParameterFilterElementModel GetFilterByName( string name )
        {
            EnsureLoaded();

            // TryGetValue leaves model null when the name is absent, so callers get null rather
            // than an exception; the map ignores case, so Walls and walls find the same model.
            _nameRuleFilterModelMap.TryGetValue( name, out var model );

            return model;
        }

        /// <summary>
        /// 相同模型名称的规则过滤器是否存在。
        /// </summary>
		/// <param name="name">规则过滤器名称。</param>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static bool Exists( string name )
        {
            EnsureLoaded();

            return _nameRuleFilterModelMap.ContainsKey( name );
        }

        /// <summary>
        /// 过滤器是否存在于项目参数过滤器中。
        /// </summary>
        /// <param name="name">过滤器名称。</param>
        /// <param name="doc">项目文档。</param>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static bool ExistsInProject( string name, Document doc )
        {
            doc.AssertNotNull( nameof( doc ) );
            name.AssertNotNullOrEmpty( nameof( name ) );

            // Queries the Revit document only; the file cache is neither loaded nor consulted
            // here.
            return FilterUtils.GetParameterFilter( doc, name ) != null;
        }

        /// <summary>
        /// 按规则分类族获取规则模型。
        /// </summary>
        /// <param name="ruleFilters">规则过滤器模型集合</param>
        /// <param name="kindFamily">规则种类族。</param>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static IList<RuleFilter> GetFiltersByKindFamily( IEnumerable<RuleFilter> ruleFilters,
            RuleKindFamily kindFamily )
        {
            ruleFilters.AssertNotNull( nameof( ruleFilters ) );

            // Keeps the input order and takes each filter whose precomputed KindFamilies contains
            // the given family; an empty input gives an empty list.
            var filters = new List<RuleFilter>();

            foreach ( var filter in ruleFilters )
            {
                if ( filter.KindFamilies.Contains( kindFamily ) )
                {
                    filters.Add( filter );
                }
            }

            return filters;
        }

        /// <summary>
        /// 规则过滤器是否符合专业检测类型和系统分类。
        /// 自定义类别规则过滤器，均滤除。
        /// </summary>
        /// <param name="ruleType">规则检测类型。</param>
        /// <param name="kindRank">规则系统分类。</param>
		/// <param name="filter">规则过滤器。</param>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static bool IsFilterMatch( RuleFilter filter, DetectType ruleType, KindRank kindRank )
        {
            filter.AssertNotNull( nameof( filter ) );

            bool isMatch;

            var filterModel = filter.FilterModel;

            // Reads the shared switch now, so the same filter can match or not depending on the
            // switch's value at the moment of the call.
            if ( AllCategoriesMatchKindFamily )
            {
                isMatch = RuleCategoryManager.IsAllCategoriesMatch( filterModel.BuiltInCategoryList, ruleType,
                    kindRank );
            }
            else
            {
                isMatch = RuleCategoryManager.IsAnyCategoryMatch( filterModel.BuiltInCategoryList, ruleType, kindRank );
            }

            return isMatch;
        }

        /// <summary>
        ///  规则过滤器是否符合专业检测类型。
        ///  自定义类别规则均滤除。
        /// </summary>
        /// <param name="ruleType">规则检测类型。</param>
		/// <param name="filter">规则过滤器。</param>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static bool IsFilterMatch( RuleFilter filter, DetectType ruleType )
        {
            filter.AssertNotNull( nameof( filter ) );

            bool isMatch;

            var filterModel = filter.FilterModel;

            // Same switch as the type-and-rank overload, with the test narrowed to the detection
            // type alone.
            if ( AllCategoriesMatchKindFamily )
            {
                isMatch = RuleCategoryManager.IsAllCategoriesMatch( filterModel.BuiltInCategoryList, ruleType );
            }
            else
            {
                isMatch = RuleCategoryManager.IsAnyCategoryMatch( filterModel.BuiltInCategoryList, ruleType );
            }

            return isMatch;
        }

        /// <summary>
        /// 规则过滤器是否符合系统分类。
        /// 自定义类别规则过滤器，均滤除。
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static bool IsFilterMatch( RuleFilter filter, KindRank kindRank )
        {
            filter.AssertNotNull( nameof( filter ) );

            bool isMatch;

            var filterModel = filter.FilterModel;

            // Same switch again, with the test narrowed to the system rank alone.
            if ( AllCategoriesMatchKindFamily )
            {
                isMatch = RuleCategoryManager.IsAllCategoriesMatch( filterModel.BuiltInCategoryList, kindRank );
            }
            else
            {
                isMatch = RuleCategoryManager.IsAnyCategoryMatch( filterModel.BuiltInCategoryList, kindRank );
            }

            return isMatch;
        }

        /// <summary>
        /// 规则过滤器是否属于该应用。
        /// 自定义类别规则过滤器，均滤除。
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static bool IsFilterMatch( RuleFilter filter )
        {
            filter.AssertNotNull( nameof( filter ) );

            bool isMatch;

            var filterModel = filter.FilterModel;

            // Same switch, with no type or rank given, so only the category list decides whether
            // the filter belongs to the application.
            if ( AllCategoriesMatchKindFamily )
            {
                isMatch = RuleCategoryManager.IsAllCategoriesMatch( filterModel.BuiltInCategoryList );
            }
            else
            {
                isMatch = RuleCategoryManager.IsAnyCategoryMatch( filterModel.BuiltInCategoryList );
            }

            return isMatch;
        }

        /// <summary>
        /// 获取项目文档内所有的规则过滤器。
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static IList<RuleFilter> GetProjectFilters( Document doc )
        {
            doc.AssertNotNull( nameof( doc ) );

            var ruleFilters = new List<RuleFilter>();

            var paramFilters = FilterUtils.GetAllParameterFilters( doc );

            // Sorted by name with the default string comparer, which is culture-sensitive, so the
            // list comes out in alphabetical order; duplicates are kept.
            var sortedParamFilters = paramFilters.OrderBy( a => a.Name ).ToList();

            // Each project filter is converted to a model and wrapped; none of these enter the
            // cache, so GetFilterByName and Exists do not see them unless AppendRuleFilters is
            // called.
            foreach ( var paramFilter in sortedParamFilters )
            {
                // 得到过滤器模型
                var filterModel = ParameterFilterElementModel.FromParameterFilterElement( paramFilter );

                // 获取规则过滤器。
                var ruleFilter = RuleFilter.Create( filterModel );

                ruleFilters.Add( ruleFilter );
            }

            return ruleFilters;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public static void Load()
        {
            // Both caches are emptied before the folder is checked, so a throw for a missing
            // folder leaves them empty, and a successful load never mixes with earlier entries.
            _nameRuleFilterModelMap.Clear();
            _cachedRuleFilterModels.Clear();

            var filtersDir = AppContext.AppPathUtils.GetFiltersDir();

            var filtersDirInfo = new DirectoryInfo( filtersDir );

            // This exception type is the one the static constructor catches, which lets the first
            // use of the class survive a missing folder.
            if ( !filtersDirInfo.Exists )
            {
                throw new InvalidOperationException( "检查过滤器文件夹不存在。" );
            }

            // 获取过滤器文件夹的规则过滤器文件。
            var filterFiles = filtersDirInfo.GetFiles( "*.filter" );

            foreach ( var filterFile in filterFiles )
            {
                var filterModel = FilterIO.ReadFilterModelXml( filterFile.FullName );

                _cachedRuleFilterModels.Add( filterModel );

                // Dictionary.Add throws on a name already present, compared without regard to
                // case, so two files whose models share a name stop the load with the caches
                // partly filled and _isLoaded not set by this run.
                _nameRuleFilterModelMap.Add( filterModel.Name, filterModel );
            }

            _isLoaded = true;
        }

        /// <summary>
        /// 添加规则过滤器。
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static void AppendRuleFilters( IEnumerable<RuleFilter> ruleFilters )
        {
            ruleFilters.AssertNotNull( nameof( ruleFilters ) );

            EnsureLoaded();

            // The set entry is removed before the add because HashSet.Add keeps an existing equal
            // element, so removing first makes the incoming model the stored one; the name map is
            // written through the indexer, so an existing name is overwritten without an
            // exception.
            foreach ( var ruleFilter in ruleFilters )
            {
                // 移除同名规则过滤器
                _cachedRuleFilterModels.Remove( ruleFilter.FilterModel );

                // 添加新规则过滤器
                _cachedRuleFilterModels.Add( ruleFilter.FilterModel );

                // 添加到字典
                _nameRuleFilterModelMap[ruleFilter.Name] = ruleFilter.FilterModel;
            }
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public static void RemoveRuleFilters( IEnumerable<RuleFilter> ruleFilters )
        {
            ruleFilters.AssertNotNull( nameof( ruleFilters ) );

            EnsureLoaded();

            // Removal uses the model's equality for the set and the filter's name for the map;
            // absent entries are skipped, as both Remove calls return false rather than throwing.
            foreach ( var ruleFilter in ruleFilters )
            {
                // 移除规则过滤器
                _cachedRuleFilterModels.Remove( ruleFilter.FilterModel );

                _nameRuleFilterModelMap.Remove( ruleFilter.Name );
            }
        }
    }
}
