/*
 * Works out which OpeningPipeTypes an element filter model can match. The current overload hands
 * the model's category list to OpeningConfig. The two obsolete overloads walk a filter model tree
 * recursively: an AND node intersects its children's sets, while an OR node or a parameter filter
 * unions them. A leaf rule maps categories through OpeningConfig or, for one kind of
 * string-equality rule, recognises duct type names, and any other model kind yields an empty set.
 */
using Autodesk.Revit.DB;
using Common;
using Common.Collections;
using RevitCommon;
using System;
using System.Collections.Generic;

namespace Detection
{
    /// <summary>
    /// 过滤规则工具。
    /// </summary>
    public static class FilterModelUtils
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ISet<OpeningPipeType> GetOpeningPipeTypes(ParameterFilterElementModel model)
        {
            model.AssertNotNull("model");

            ISet<OpeningPipeType> pipeTypes = OpeningConfig.GetOpeningPipeTypes(model.BuiltInCategoryList);
            return pipeTypes;
        }
        [Obsolete]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ISet<OpeningPipeType> GetOpeningPipeTypes(ElementFilterModel model)
        {
            model.AssertNotNull("model");

            ISet<OpeningPipeType> pipeTypes = new HashSet<OpeningPipeType>();

            LogicalAndFilterModel filterModel = model as LogicalAndFilterModel;
            LogicalOrFilterModel orFilterModel;
            ElementParameterFilterModel parameterFilterModel;
            // AND node: only types that every child can match survive. Example: children giving
            // {Pipe, Duct} and {Duct} leave {Duct}.
            if (filterModel != null)
            {
                ISet<OpeningPipeType> pipeTypes2 = null;
                foreach (ElementFilterModel filterModel2 in filterModel.FilterModels)
                {
                    ISet<OpeningPipeType> tempTypes2 = GetOpeningPipeTypes(filterModel2);

                    // The first child's set seeds the running intersection. Each recursive call
                    // returns a new set, so intersecting in place touches no shared state.
                    if (pipeTypes2 == null)
                    {
                        pipeTypes2 = tempTypes2;
                    }
                    else
                    {
                        pipeTypes2.IntersectWith(tempTypes2);
                    }
                }

                // 求交集之后，只保留了确定的类型。
                pipeTypes.AddRange(pipeTypes2);
            }
            else if ((orFilterModel = model as LogicalOrFilterModel) != null)
            {
                // OR node: a type matched by any child is kept. Example: {Pipe} and {Duct} give
                // {Pipe, Duct}.
                foreach (ElementFilterModel filterModel2 in orFilterModel.FilterModels)
                {
                    ISet<OpeningPipeType> tempTypes2 = GetOpeningPipeTypes(filterModel2);
                    pipeTypes.UnionWith(tempTypes2);
                }
            }
            else if ((parameterFilterModel = model as ElementParameterFilterModel) != null)
            {
                // A parameter filter unions the types of all its rules.
                foreach (FilterRuleModel ruleModel in parameterFilterModel.RuleModels)
                {
                    ISet<OpeningPipeType> tempTypes2 = GetOpeningPipeTypes(ruleModel);
                    pipeTypes.UnionWith(tempTypes2);
                }
            }

            return pipeTypes;
        }
        [Obsolete]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ISet<OpeningPipeType> GetOpeningPipeTypes(FilterRuleModel ruleModel)
        {
            ruleModel.AssertNotNull("ruleModel");

            ISet<OpeningPipeType> pipeTypes = new HashSet<OpeningPipeType>();

            FilterCategoryRuleModel categoryRuleModel = ruleModel as FilterCategoryRuleModel;
            if (categoryRuleModel != null)
            {
                // Each category maps to one pipe type through OpeningConfig. The early return
                // means a category rule is never also tested as a string rule.
                foreach (BuiltInCategory bic in categoryRuleModel.Categories)
                {
                    OpeningPipeType t = OpeningConfig.GetOpeningPipeType(bic);
                    pipeTypes.Add(t);
                }
                return pipeTypes;
            }

            FilterStringRuleModel stringRuleModel = ruleModel as FilterStringRuleModel;
            if (stringRuleModel != null)
            {
                // Only equality rules are examined. Rules using any other string evaluator add
                // nothing.
                if (stringRuleModel.Evaluator == StringEvaluator.Equals)
                {
                    string s = stringRuleModel.RuleString;
                    int p = stringRuleModel.RuleParameter;

                    // Only rules on this one parameter id are checked. A rule on any other
                    // parameter leaves the set empty.
                    if (p == -1002002)
                    {
                        // 按管道类型规则检查的风管。
                        if (s.OrdinalEquals(Locale.Revit.RectDuct, false) || s.OrdinalEquals(Locale.Revit.RoundDuct, false) || s.OrdinalEquals(Locale.Revit.OvalDuct, false))
                        {
                            // Rectangular, round and oval duct names all map to the single Duct
                            // value.
                            pipeTypes.Add(OpeningPipeType.Duct);
                        }
                    }
                }
            }

            return pipeTypes;
        }
    }
}
