/*
 * Two helpers tie detection kinds to Revit categories and rule filters. AddKind copies a kind's
 * categories into a SelectionFilter's allowed list. It can pass them through
 * CategoryUtil.ExtendCategories first. GetSupportedKinds answers which kind names can be picked
 * for a detect type and rank. Category kinds come straight from RuleCategoryManager. Filter kinds
 * go through GetKindFamily, which turns the detect type and rank into a RuleKindFamily used to
 * narrow the full list of rule filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Common;
using Common.Collections;
using RevitCommon;

namespace Detection
{
    static class SelectionFilterExtensions
    {
        /// <summary>
        /// 为SelectionFilter添加种类检查状态
        /// </summary>
        public static void AddKind(this SelectionFilter filter, IKind kind, bool extend = false)
        {
            filter.AssertNotNull("filter");
            kind.AssertNotNull("kind");

            // With extend false the kind's own Categories are used unchanged; with extend true,
            // whatever CategoryUtil.ExtendCategories returns for them is added instead.
            var cats =
                extend
                ? RevitCommon.CategoryUtil.ExtendCategories(kind.Categories)
                : kind.Categories;
            // AddRange appends, so calling AddKind for several kinds builds up their categories in
            // the same filter.
            filter.AllowCategories.AddRange(cats);
        }
    }



    /// <summary>
    /// 项的管理
    /// </summary>
    public static class KindManager
    {
        /// <summary>
        /// 获取指定类型规则中支持的种类
        /// </summary>
        /// <param name="kindType">项目种类</param>
        /// <param name="ruleType">检测类型</param>
        /// <param name="kindRank">种类评级</param>
        public static IList<string> GetSupportedKinds(KindType kindType, DetectType ruleType, KindRank kindRank)
        {
            // Only the Category and Filter kind types are handled; any other value falls through
            // to the ArgumentOutOfRangeException below.
            if (kindType == KindType.Category)
            {
                return
                    RuleCategoryManager.GetSupportedCategoryNames(ruleType, kindRank);
            }
            else if (kindType == KindType.Filter)
            {
                // For example Cross with Secondary gives CrossSecondary, and only the filters of
                // that family are kept from the full list.
                var kindFamily = GetKindFamily(ruleType, kindRank);

                var filters18 = RuleFilterManager.GetAllRuleFilters();
                var filters = RuleFilterManager.GetFiltersByKindFamily(filters18, kindFamily);

                return filters.Select(f => f.Name).ToList();
            }
            throw new ArgumentOutOfRangeException("kindType");
        }



        // 返回指定的规则类型和种类评级的对应种类族
        private static RuleKindFamily GetKindFamily(DetectType ruleType, KindRank kindRank)
        {
            // Each of the four detect types maps its Primary and Secondary ranks to its own
            // family. An unhandled detect type throws for ruleType at once. A rank other than
            // those two leaves the inner switch, breaks out and throws for kindRank.
            switch (ruleType)
            {
                case DetectType.Collision:
                    switch (kindRank)
                    {
                        case KindRank.Primary:
                            return RuleKindFamily.CollisionPrimary;
                        case KindRank.Secondary:
                            return RuleKindFamily.CollisionSecondary;
                    }
                    break;
                case DetectType.Cross:
                    switch (kindRank)
                    {
                        case KindRank.Primary:
                            return RuleKindFamily.CrossPrimary;
                        case KindRank.Secondary:
                            return RuleKindFamily.CrossSecondary;
                    }
                    break;
                case DetectType.Parallel:
                    switch (kindRank)
                    {
                        case KindRank.Primary:
                            return RuleKindFamily.ParallelPrimary;
                        case KindRank.Secondary:
                            return RuleKindFamily.ParallelSecondary;
                    }
                    break;
                case DetectType.Opening:
                    switch (kindRank)
                    {
                        case KindRank.Primary:
                            return RuleKindFamily.OpeningPrimary;
                        case KindRank.Secondary:
                            return RuleKindFamily.OpeningSecondary;
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException("ruleType");
            }
            throw new ArgumentOutOfRangeException("kindRank");
        }
    }
}
