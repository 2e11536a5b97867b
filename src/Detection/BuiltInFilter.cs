/*
 * Loads every *.filter file from the built-in filters folder once, the first time the type is
 * used. The parsed models are kept both in a set and in a lookup by name that ignores case.
 * Callers can read the models directly, look one up by name, or turn all of them into RuleFilter
 * objects.
 */
using AppContext;
using Common;
using RevitCommon;
using System;
using System.Collections.Generic;
using System.IO;

namespace Detection
{
    public static class BuiltInFilter
    {
        /// <summary>
        /// Keyed by model.Name with OrdinalIgnoreCase, so "Wall" and "wall" are the same key.
        /// </summary>
        static readonly IDictionary<string, ParameterFilterElementModel> filtersByName = new Dictionary<string, ParameterFilterElementModel>(StringComparer.OrdinalIgnoreCase);

        private static readonly ISet<ParameterFilterElementModel> allFilterModels = new HashSet<ParameterFilterElementModel>();

        static BuiltInFilter()
        {
            // Runs once per app domain. If Load throws, the exception surfaces wrapped in
            // TypeInitializationException, and every later use of the class fails as well.
            Load();
        }

        private static IDictionary<string, ParameterFilterElementModel> FiltersByName
        { get => filtersByName; }

        /// <summary>
        /// 获取所有内置过滤器形状。
        /// </summary>
        public static ISet<ParameterFilterElementModel> AllFilterModels
        { get => allFilterModels; }

        /// <summary>
        /// 获取所有内置过滤器形状对应的规则过滤器。
        /// </summary>
        public static ISet<RuleFilter> GetAllRuleFilters()
        {
            ISet<RuleFilter> ruleFilters = new HashSet<RuleFilter>();
            foreach (var model in AllFilterModels)
            {
                // Builds fresh RuleFilter objects on every call rather than caching them.
                ruleFilters.Add(RuleFilter.Create(model));
            }
            return ruleFilters;
        }

        /// <summary>
        /// 获取指定名称的内置过滤器。
        /// </summary>
        /// <param name="name">过滤器名称。</param>
        /// <returns>过滤器对象，如果指定名称的过滤器形状不存在则返回 null。</returns>
        public static ParameterFilterElementModel GetFilterByName(string name)
        {
            ParameterFilterElementModel value;
            // A name that is not found leaves value as null, which is then returned; a null name
            // makes TryGetValue throw ArgumentNullException.
            FiltersByName.TryGetValue(name, out value);
            return value;
        }

        /// <summary>
        /// 判断指定名称的过滤器形状是否存在。
        /// </summary>
        /// <param name="name">过滤器形状名称。</param>
        /// <returns>如果过滤器形状存在则返回 true，否则返回 false。</returns>
        public static bool Exists(string name)
        {
            return FiltersByName.ContainsKey(name);
        }

        private static void Load()
        {
            FiltersByName.Clear();
            AllFilterModels.Clear();

            var filterPath = AppPathUtils.GetBuiltInFiltersDir();

            DirectoryInfo dir = new DirectoryInfo(filterPath);
            if (!dir.Exists)
            {
                throw new InvalidOperationException("内置过滤器文件夹不存在。");
            }
            var files = dir.GetFiles("*.filter");
            foreach (var file in files)
            {
                ParameterFilterElementModel model = RevitCommon.FilterIO.ReadFilterModelXml(file.FullName);
                AllFilterModels.Add(model);
                // If two files hold models with the same name, ignoring case, this Add throws,
                // after the model has already been added to AllFilterModels.
                FiltersByName.Add(model.Name, model);
            }
        }
    }
}
