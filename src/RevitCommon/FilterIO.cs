/*
 * Turns Revit view-filter definitions into plain model objects and back, and writes or reads those
 * models as binary or XML files. The read side starts at GetElementFilterModel and descends the
 * ElementFilter tree: logical AND/OR nodes recurse into their children, and parameter filters
 * convert each FilterRule through a chain of type tests down to a concrete rule model. The rebuild
 * side mirrors that chain in the other direction. It recreates logical filters, parameter filters
 * and rules from the models, and CreateFilterFromModel finally registers a ParameterFilterElement
 * in a document. All members are static and share no state, so calls can come in any order. Every
 * dispatcher throws InvalidDataException on a filter, rule, evaluator or model type it does not
 * recognise, and returns null for null input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
    /// <summary>
    /// Stateless static helper; each conversion method works only on its argument and on what it
    /// recurses into, so the read and rebuild halves can be used independently of the file methods.
    /// </summary>
    public class FilterIO
    {

        #region Obtain models and save file

        /// <summary>
        /// Serialize the filter element model as binary data and save it into file.
        /// </summary>
        /// <param name="filterElementModel">The filter element model that contains the filter conditions.</param>
        /// <param name="filePath">The file that the filter condition to be serilized into.</param>
        public static void SaveFilterModelBinary(ParameterFilterElementModel filterElementModel,
                                          string filePath)
        {
            // Both arguments are checked before File.Create runs, so a rejected call never creates
            // or truncates a file; an empty path is reported as ArgumentNullException just like a
            // null one.
            if (filterElementModel == null)
            {
                throw new ArgumentNullException("filterElementModel");
            }
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException("filePath");
            }

            // File.Create makes a new file or truncates an existing one, so a previous save at the
            // same path is overwritten, not appended to.
            using (FileStream fs = System.IO.File.Create(filePath))
            {
                // BinaryFormatter writes the whole object graph reachable from the model,
                // including every nested filter and rule model; any type in that graph not marked
                // serializable makes Serialize throw, and by then the file has already been
                // created or truncated.
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(fs, filterElementModel);
            }
        }

        /// <summary>
        /// Serialize the filter element model as xml data and save it into file.
        /// </summary>
        /// <param name="filterElementModel">The filter element model that contains the filter conditions.</param>
        /// <param name="filePath">The file that the filter condition to be serilized into.</param>
        public static void SaveFilterModelXml(ParameterFilterElementModel filterElementModel,
                                          string filePath)
        {
            // Same argument rules as the binary save: null model or null/empty path throw before
            // anything is written.
            if (filterElementModel == null)
            {
                throw new ArgumentNullException("filterElementModel");
            }
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException("filePath");
            }
            // Stamps the running Revit version onto the caller's own model object before writing,
            // so the model is changed as a side effect; the binary save does not do this stamping.
            filterElementModel.RevitVersion = Workspace.VersionNumber;
            // Writing is delegated to the model's SaveAs, so the XML layout is decided by the
            // model type rather than by this class.
            filterElementModel.SaveAs(filePath);
        }
        #endregion

        #region Obtain models from Revit database
        /// <summary>
        /// Gets all <see cref="ElementFilterModel"/> involved in the entire filter stack.
        /// </summary>
        /// <param name="filter">The filter element that contains all filter conditions.</param>
        /// <returns>The <see cref="ElementFilterModel"/>.</returns>
        public static ElementFilterModel GetElementFilterModel(ParameterFilterElement filter)
        {
            // The filter is dereferenced directly with no guard, so a null ParameterFilterElement
            // throws NullReferenceException here; a null ElementFilter returned from it becomes a
            // null model through the guard in the next method.
            ElementFilter elemFilter = filter.GetElementFilter();
            return GetElementFilterModelFromFilter(elemFilter);
        }

        /// <summary>
        /// Gets all <see cref="ElementFilterModel"/> involved in the filter stack.
        /// </summary>
        /// <param name="elemFilter">The <see cref="ElementFilter"/></param>
        /// <returns>The <see cref="ElementFilterModel"/>.</returns>
        private static ElementFilterModel GetElementFilterModelFromFilter(ElementFilter elemFilter)
        {
            // Null input gives null output; the logical converters depend on this to drop missing
            // children instead of throwing.
            if (elemFilter == null)
            {
                return null;
            }

            ElementFilterModel model = null;

            // Only two top-level kinds are handled: logical AND/OR nodes and
            // ElementParameterFilter leaves. Any other ElementFilter, for example an
            // ElementCategoryFilter or ElementClassFilter placed in the stack, reaches the throw
            // below.
            ElementLogicalFilter logicalFilter = elemFilter as ElementLogicalFilter;
            if (logicalFilter != null)
            {
                model = GetLogicalFilterModel(logicalFilter);
            }
            else
            {
                ElementParameterFilter parameterFilter = elemFilter as ElementParameterFilter;
                if (parameterFilter != null)
                {
                    model = GetElementParameterFilterModel(parameterFilter);
                }
                else
                {
                    // Reached for any non-null filter that is neither logical nor parameter-based,
                    // so one unsupported node anywhere in the tree aborts the whole conversion
                    // rather than being skipped.
                    throw new InvalidDataException("elemFilter");
                }
            }

            return model;
        }

        /// <summary>
        /// Gets <see cref="LogicalAndFilterModel"/>.
        /// </summary>
        /// <param name="logicalAndFilter"></param>
        /// <returns></returns>
        private static LogicalAndFilterModel GetLogicalAndFilterModel(LogicalAndFilter logicalAndFilter)
        {
            if (logicalAndFilter == null)
            {
                return null;
            }

            // A fresh model is built per node, so the result shares no objects with the Revit
            // filter and can be serialized or changed on its own.
            LogicalAndFilterModel model = new LogicalAndFilterModel();

            IList<ElementFilter> filters = logicalAndFilter.GetFilters();
            // Children are converted recursively in the order GetFilters returns them and appended
            // in that order, so nesting and sibling order survive. For example, AND(parameter
            // filter P, OR(Q, R)) becomes an AND model whose FilterModels are [model of P, OR
            // model with [Q, R]].
            foreach (ElementFilter ef in filters)
            {
                ElementFilterModel newModel = GetElementFilterModelFromFilter(ef);
                // A child model is null only when the child filter itself was null, so this check
                // drops null children while unsupported ones still throw from the recursion.
                if (newModel != null)
                {
                    model.FilterModels.Add(newModel);
                }
            }
            return model;
        }

        /// <summary>
        /// Gets <see cref="LogicalOrFilterModel"/>.
        /// </summary>
        /// <param name="logicalOrFilter"></param>
        /// <returns></returns>
        private static LogicalOrFilterModel GetLogicalOrFilterModel(LogicalOrFilter logicalOrFilter)
        {
            if (logicalOrFilter == null)
            {
                return null;
            }

            // Mirrors the AND converter exactly; only the model type differs, and the two must
            // stay in step for the round trip to rebuild the right logical operator.
            LogicalOrFilterModel model = new LogicalOrFilterModel();

            IList<ElementFilter> filters = logicalOrFilter.GetFilters();
            // Child order is kept here too, which matters for the rebuilt LogicalOrFilter
            // receiving its children in the original sequence.
            foreach (ElementFilter ef in filters)
            {
                ElementFilterModel newModel = GetElementFilterModelFromFilter(ef);
                if (newModel != null)
                {
                    model.FilterModels.Add(newModel);
                }
            }

            return model;
        }

        /// <summary>
        /// Gets <see cref="ElementLogicalFilterModel"/>.
        /// </summary>
        /// <param name="logicalFilter">The <see cref="ElementLogicalFilter"/> to be converted.</param>
        /// <returns></returns>
        private static ElementLogicalFilterModel GetLogicalFilterModel(ElementLogicalFilter logicalFilter)
        {
            if (logicalFilter == null)
            {
                return null;
            }

            ElementLogicalFilterModel model = null;

            // Dispatches on the concrete logical type: LogicalAndFilter and LogicalOrFilter are
            // the only ones handled, and any other ElementLogicalFilter subtype reaches the throw
            // below.
            LogicalAndFilter andFilter = logicalFilter as LogicalAndFilter;
            if (andFilter != null)
            {
                model = GetLogicalAndFilterModel(andFilter);
            }
            else
            {
                LogicalOrFilter orFilter = logicalFilter as LogicalOrFilter;
                if (orFilter != null)
                {
                    model = GetLogicalOrFilterModel(orFilter);
                }
                else
                {
                    throw new InvalidDataException("logicalFilter");
                }
            }
            return model;
        }

        /// <summary>
        /// Gets <see cref="ElementParameterFilterModel"/>.
        /// </summary>
        /// <param name="parameterFilter">The element parameter filter.</param>
        /// <returns></returns>
        private static ElementParameterFilterModel GetElementParameterFilterModel(ElementParameterFilter parameterFilter)
        {
            if (parameterFilter == null)
            {
                return null;
            }

            ElementParameterFilterModel model = new ElementParameterFilterModel();
            // The Inverted flag is carried over so that GetElementParameterFilterFromModel can
            // pass it back to the ElementParameterFilter constructor; losing it would flip which
            // elements the rebuilt filter matches.
            model.Inverted = parameterFilter.Inverted;

            IList<FilterRule> rules = parameterFilter.GetRules();
            // Each rule goes through GetFilterRuleModel, which can itself recurse for inverse
            // rules; rule order is kept, and only null rules are dropped.
            foreach (FilterRule rule in rules)
            {
                FilterRuleModel ruleModel = GetFilterRuleModel(rule);
                if (ruleModel != null)
                {
                    model.RuleModels.Add(ruleModel);
                }
            }

            return model;
        }

        /// <summary>
        /// Gets FilterCategoryRuleModel from FilterCategoryRule.
        /// </summary>
        /// <param name="categoryRule"></param>
        /// <returns></returns>
        private static FilterCategoryRuleModel GetFilterCategoryRuleModel(FilterCategoryRule categoryRule)
        {
            if (categoryRule == null)
            {
                return null;
            }
            // Categories are stored as BuiltInCategory enum values rather than ElementIds.
            FilterCategoryRuleModel model = new FilterCategoryRuleModel();
            ICollection<ElementId> categoryIds = categoryRule.GetCategories();
            foreach (ElementId id in categoryIds)
            {
                // The cast accepts any integer, so an id with IntegerValue n becomes
                // (BuiltInCategory)n whether or not the enum names that value;
                // GetFilterCategoryRuleFromModel turns it back with new ElementId(bic).
                BuiltInCategory category = (BuiltInCategory) id.IntegerValue;
                model.Categories.Add(category);
            }
            return model;
        }

        /// <summary>
        /// Gets FilterInverseRuleModel from FilterInverseRule.
        /// </summary>
        /// <param name="inverseRule">The <see cref="FilterInverseRule"/></param>
        /// <returns>The <see cref="FilterInverseRuleModel"/>.</returns>
        private static FilterInverseRuleModel GetFilterInverseRuleModel(FilterInverseRule inverseRule)
        {
            if (inverseRule == null)
            {
                return null;
            }
            FilterInverseRuleModel model = new FilterInverseRuleModel();

            // The inner rule is converted through the general rule dispatcher, so an inverse can
            // wrap any supported rule kind, including another inverse.
            FilterRule innerRule = inverseRule.GetInnerRule();
            FilterRuleModel innerRuleModel = GetFilterRuleModel(innerRule);
            // When the inner rule converts to null, InnerRuleModel is simply not assigned and
            // keeps whatever the model's constructor gave it.
            if (innerRuleModel != null)
            {
                model.InnerRuleModel = innerRuleModel;
            }

            return model;
        }

        /// <summary>
        /// Gets the <see cref="FilterDoubleRuleModel"/> from FilterDoubleRule
        /// </summary>
        /// <param name="doubleRule">The FilterDoubleRule</param>
        /// <returns>The <see cref="FilterDoubleRuleModel"/></returns>
        private static FilterDoubleRuleModel GetFilterDoubleRuleModel(FilterDoubleRule doubleRule)
        {
            if (doubleRule == null)
            {
                return null;
            }
            FilterDoubleRuleModel model = new FilterDoubleRuleModel();

            ElementId parameterId = null;
            // The parameter is kept only as its integer id; GetFilterDoubleRuleFromModel rebuilds
            // it with new ElementId(RuleParameter) for a ParameterValueProvider.
            parameterId = doubleRule.GetRuleParameter();

            model.RuleParameter = parameterId.IntegerValue;
            // Only the comparison value is copied; the rule's tolerance is not stored, and the
            // rebuild side supplies Constants.Epsilon instead.
            model.RuleValue = doubleRule.RuleValue;

            // Five numeric evaluator types are mapped to the NumericEvaluator enum, and each
            // branch either sets Evaluator or throws, so no model leaves this method with
            // Evaluator unset by this code.
            FilterNumericRuleEvaluator evaluator = doubleRule.GetEvaluator();
            if (evaluator is FilterNumericEquals)
            {
                model.Evaluator = NumericEvaluator.Equals;
            }
            else
            {
                if (evaluator is FilterNumericGreater)
                {
                    model.Evaluator = NumericEvaluator.Greater;
                }
                else
                {
                    if (evaluator is FilterNumericGreaterOrEqual)
                    {
                        model.Evaluator = NumericEvaluator.GreaterOrEqual;
                    }
                    else
                    {
                        if (evaluator is FilterNumericLess)
                        {
                            model.Evaluator = NumericEvaluator.Less;
                        }
                        else
                        {
                            if (evaluator is FilterNumericLessOrEqual)
                            {
                                model.Evaluator = NumericEvaluator.LessOrEqual;
                            }
                            else
                            {
                                // Any numeric evaluator outside the five tested types ends the
                                // whole conversion with InvalidDataException.
                                throw new InvalidDataException("evaluator");
                            }
                        }
                    }
                }
            }

            return model;
        }

        /// <summary>
        /// Gets <see cref="FilterElementIdRuleModel"/> from FilterElementIdRule.
        /// </summary>
        /// <param name="idRule"></param>
        /// <returns></returns>
        private static FilterElementIdRuleModel GetFilterElementIdRuleModel(FilterElementIdRule idRule)
        {
            if (idRule == null)
            {
                return null;
            }

            FilterElementIdRuleModel model = new FilterElementIdRuleModel();

            ElementId parameterId = null;
            parameterId = idRule.GetRuleParameter();

            // Both the parameter and the compared value are element ids, and both are flattened to
            // integers. For example, a rule comparing parameter id p with element id 1234 stores
            // RuleParameter = p and RuleValue = 1234, and the rebuild wraps each back in new
            // ElementId.
            model.RuleParameter = parameterId.IntegerValue;
            model.RuleValue = idRule.RuleValue.IntegerValue;

            // Same five-way evaluator mapping as the double rule; the rebuild switch in
            // GetFilterElementIdRuleFromModel must stay in step with it.
            FilterNumericRuleEvaluator evaluator = idRule.GetEvaluator();
            if (evaluator is FilterNumericEquals)
            {
                model.Evaluator = NumericEvaluator.Equals;
            }
            else
            {
                if (evaluator is FilterNumericGreater)
                {
                    model.Evaluator = NumericEvaluator.Greater;
                }
                else
                {
                    if (evaluator is FilterNumericGreaterOrEqual)
                    {
                        model.Evaluator = NumericEvaluator.GreaterOrEqual;
                    }
                    else
                    {
                        if (evaluator is FilterNumericLess)
                        {
                            model.Evaluator = NumericEvaluator.Less;
                        }
                        else
                        {
                            if (evaluator is FilterNumericLessOrEqual)
                            {
                                model.Evaluator = NumericEvaluator.LessOrEqual;
                            }
                            else
                            {
                                throw new InvalidDataException("evaluator");
                            }
                        }
                    }
                }
            }

            return model;
        }

        /// <summary>
        /// Gets FilterGlobalParameterAssociationRuleModel from FilterGlobalParameterAssociationRule.
        /// </summary>
        /// <param name="gpRule"></param>
        /// <returns></returns>
        private static FilterGlobalParameterAssociationRuleModel GetFilterGlobalParameterAssociationRuleModel(FilterGlobalParameterAssociationRule gpRule)
        {
            if (gpRule == null)
            {
                return null;
            }
            FilterGlobalParameterAssociationRuleModel model = new FilterGlobalParameterAssociationRuleModel();

            ElementId parameterId = null;
            parameterId = gpRule.GetRuleParameter();

            // Like the element-id rule, both ids are reduced to integers and rebuilt with new
            // ElementId on the way back.
            model.RuleParameter = parameterId.IntegerValue;
            model.RuleValue = gpRule.RuleValue.IntegerValue;

            // Same evaluator mapping as the other numeric rules, with the same throw for
            // unrecognised evaluator types.
            FilterNumericRuleEvaluator evaluator = gpRule.GetEvaluator();
            if (evaluator is FilterNumericEquals)
            {
                model.Evaluator = NumericEvaluator.Equals;
            }
            else
            {
                if (evaluator is FilterNumericGreater)
                {
                    model.Evaluator = NumericEvaluator.Greater;
                }
                else
                {
                    if (evaluator is FilterNumericGreaterOrEqual)
                    {
                        model.Evaluator = NumericEvaluator.GreaterOrEqual;
                    }
                    else
                    {
                        if (evaluator is FilterNumericLess)
                        {
                            model.Evaluator = NumericEvaluator.Less;
                        }
                        else
                        {
                            if (evaluator is FilterNumericLessOrEqual)
                            {
                                model.Evaluator = NumericEvaluator.LessOrEqual;
                            }
                            else
                            {
                                throw new InvalidDataException("evaluator");
                            }
                        }
                    }
                }
            }

            return model;
        }

        /// <summary>
        /// Gets <see cref="FilterIntegerRuleModel"/> from FilterIntegerRule.
        /// </summary>
        /// <param name="intRule"></param>
        /// <returns></returns>
        private static FilterIntegerRuleModel GetFilterIntegerRuleModel(FilterIntegerRule intRule)
        {
            if (intRule == null)
            {
                return null;
            }

            FilterIntegerRuleModel model = new FilterIntegerRuleModel();

            ElementId parameterId = null;
            parameterId = intRule.GetRuleParameter();

            // Worked example: a FilterIntegerRule on parameter id p with FilterNumericGreater and
            // value 3 becomes RuleParameter = p, RuleValue = 3 and Evaluator = Greater;
            // GetFilterIntegerRuleFromModel turns these back into new FilterIntegerRule(provider
            // for p, new FilterNumericGreater(), 3).
            model.RuleParameter = parameterId.IntegerValue;
            model.RuleValue = intRule.RuleValue;

            FilterNumericRuleEvaluator evaluator = intRule.GetEvaluator();
            if (evaluator is FilterNumericEquals)
            {
                model.Evaluator = NumericEvaluator.Equals;
            }
            else
            {
                if (evaluator is FilterNumericGreater)
                {
                    model.Evaluator = NumericEvaluator.Greater;
                }
                else
                {
                    if (evaluator is FilterNumericGreaterOrEqual)
                    {
                        model.Evaluator = NumericEvaluator.GreaterOrEqual;
                    }
                    else
                    {
                        if (evaluator is FilterNumericLess)
                        {
                            model.Evaluator = NumericEvaluator.Less;
                        }
                        else
                        {
                            if (evaluator is FilterNumericLessOrEqual)
                            {
                                model.Evaluator = NumericEvaluator.LessOrEqual;
                            }
                            else
                            {
                                throw new InvalidDataException("evaluator");
                            }
                        }
                    }
                }
            }

            return model;
        }

        /// <summary>
        /// Gets FilterStringRuleModel from FilterStringRule.
        /// </summary>
        /// <param name="strRule"></param>
        /// <returns></returns>
        private static FilterStringRuleModel GetFilterStringRuleModel(FilterStringRule strRule)
        {
            if (strRule == null)
            {
                return null;
            }

            FilterStringRuleModel model = new FilterStringRuleModel();

            ElementId parameterId = null;
            parameterId = strRule.GetRuleParameter();

            model.RuleParameter = parameterId.IntegerValue;
            // The rule string is stored unchanged. Case sensitivity is not stored, and the rebuild
            // always passes true for it.
            model.RuleString = strRule.RuleString;

            // Eight string evaluator types map one-to-one onto StringEvaluator values, and the
            // rebuild switch has the same eight cases; adding one on either side without the other
            // breaks the round trip.
            FilterStringRuleEvaluator evaluator = strRule.GetEvaluator();
            if (evaluator is FilterStringBeginsWith)
            {
                model.Evaluator = StringEvaluator.BeginsWith;
            }
            else
            {
                if (evaluator is FilterStringContains)
                {
                    model.Evaluator = StringEvaluator.Contains;
                }
                else
                {
                    if (evaluator is FilterStringEndsWith)
                    {
                        model.Evaluator = StringEvaluator.EndsWith;
                    }
                    else
                    {
                        if (evaluator is FilterStringEquals)
                        {
                            model.Evaluator = StringEvaluator.Equals;
                        }
                        else
                        {
                            if (evaluator is FilterStringGreater)
                            {
                                model.Evaluator = StringEvaluator.Greater;
                            }
                            else
                            {
                                if (evaluator is FilterStringGreaterOrEqual)
                                {
                                    model.Evaluator = StringEvaluator.GreaterOrEqual;
                                }
                                else
                                {
                                    if (evaluator is FilterStringLess)
                                    {
                                        model.Evaluator = StringEvaluator.Less;
                                    }
                                    else
                                    {
                                        if (evaluator is FilterStringLessOrEqual)
                                        {
                                            model.Evaluator = StringEvaluator.LessOrEqual;
                                        }
                                        else
                                        {
                                            // Unrecognised string evaluators abort the conversion
                                            // just as unknown numeric ones do.
                                            throw new InvalidDataException("evaluator");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return model;
        }

        /// <summary>
        /// Gets <see cref="SharedParameterApplicableRuleModel"/> from
        /// SharedParameterApplicableRule.
        /// </summary>
        /// <param name="spaRule"></param>
        /// <returns></returns>
        private static SharedParameterApplicableRuleModel GetSharedParameterApplicableRuleModel(SharedParameterApplicableRule spaRule)
        {
            if (spaRule == null)
            {
                return null;
            }

            // Only the shared parameter's name is captured; the rebuild creates a new
            // SharedParameterApplicableRule from that name alone.
            var spaRuleModel = new SharedParameterApplicableRuleModel
            {
                ParameterName = spaRule.ParameterName,
            };

            return spaRuleModel;
        }

        /// <summary>
        /// Gets <see cref="FilterNumericValueRuleModel"/> from FilterNumericValueRule.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static FilterNumericValueRuleModel GetFilterNumericValueRuleModel(FilterNumericValueRule value)
        {
            if (value == null)
            {
                return null;
            }

            FilterNumericValueRuleModel model = null;

            // The concrete numeric rule type is tested in the order double, element id,
            // global-parameter association, integer, and the first cast that succeeds decides
            // which converter runs and which model type is produced.
            FilterDoubleRule doubleRule = value as FilterDoubleRule;
            if (doubleRule != null)
            {
                model = GetFilterDoubleRuleModel(doubleRule);
            }
            else
            {
                FilterElementIdRule idRule = value as FilterElementIdRule;
                if (idRule != null)
                {
                    model = GetFilterElementIdRuleModel(idRule);
                }
                else
                {
                    FilterGlobalParameterAssociationRule gpRule = value as FilterGlobalParameterAssociationRule;
                    if (gpRule != null)
                    {
                        model = GetFilterGlobalParameterAssociationRuleModel(gpRule);
                    }
                    else
                    {
                        FilterIntegerRule intRule = value as FilterIntegerRule;
                        if (intRule != null)
                        {
                            model = GetFilterIntegerRuleModel(intRule);
                        }
                        else
                        {
                            // A numeric value rule of any other concrete type throws, so a model
                            // is produced only for these four kinds.
                            throw new InvalidDataException("rule");
                        }
                    }
                }
            }

            return model;
        }

        /// <summary>
        /// Gets <see cref="FilterValueRuleModel"/> from FilterValueRule.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static FilterValueRuleModel GetFilterValueRuleModel(FilterValueRule value)
        {
            if (value == null)
            {
                return null;
            }

            FilterValueRuleModel model = null;

            // Value rules split into numeric and string families; any other FilterValueRule
            // subtype throws below.
            FilterNumericValueRule numRule = value as FilterNumericValueRule;
            if (numRule != null)
            {
                model = GetFilterNumericValueRuleModel(numRule);
            }
            else
            {
                FilterStringRule strRule = value as FilterStringRule;
                if (strRule != null)
                {
                    model = GetFilterStringRuleModel(strRule);
                }
                else
                {
                    throw new InvalidDataException("rule");
                }
            }

            return model;
        }

        /// <summary>
        /// Gets <see cref="FilterRuleModel"/>
        /// </summary>
        /// <param name="rule"></param>
        /// <returns></returns>
        private static FilterRuleModel GetFilterRuleModel(FilterRule rule)
        {
            if (rule == null)
            {
                return null;
            }

            FilterRuleModel model = null;

            // Four rule families are recognised: category, inverse, value and
            // shared-parameter-applicable. The value branch descends through two more dispatchers
            // before reaching a concrete converter.
            FilterCategoryRule categoryRule = rule as FilterCategoryRule;
            if (categoryRule != null)
            {
                model = GetFilterCategoryRuleModel(categoryRule);
            }
            else
            {
                FilterInverseRule inverseRule = rule as FilterInverseRule;
                if (inverseRule != null)
                {
                    model = GetFilterInverseRuleModel(inverseRule);
                }
                else
                {
                    FilterValueRule valueRule = rule as FilterValueRule;
                    if (valueRule != null)
                    {
                        model = GetFilterValueRuleModel(valueRule);
                    }
                    else
                    {
                        SharedParameterApplicableRule sharedParameterApplicableRule = rule as SharedParameterApplicableRule;
                        if (sharedParameterApplicableRule != null)
                        {
                            model = GetSharedParameterApplicableRuleModel(sharedParameterApplicableRule);
                        }
                        else
                        {
                            throw new InvalidDataException("rule");
                        }
                    }
                }
            }

            return model;
        }
        #endregion

        #region Obtain elements from models
        /// <summary>
        /// Gets the <see cref="LogicalAndFilter"/> from <see cref="LogicalAndFilterModel"/>
        /// </summary>
        /// <param name="model">The <see cref="LogicalAndFilterModel"/></param>
        /// <returns>The <see cref="LogicalAndFilter"/>.</returns>
        private static LogicalAndFilter GetLogicalAndFilterFromModel(LogicalAndFilterModel model)
        {
            if (model == null)
            {
                return null;
            }

            // Children are collected into a new list first because LogicalAndFilter is constructed
            // from the complete set of child filters at once.
            IList<ElementFilter> filters = new List<ElementFilter>();
            
            LogicalAndFilter andFilter;

            // Each child model is rebuilt recursively through the public dispatcher and added in
            // stored order. Null results, which come only from null child models, are left out.
            foreach (var em in model.FilterModels)
            {
                ElementFilter ef = GetElementFilterFromModel(em);
                if (ef != null)
                {
                    filters.Add(ef);
                }
            }

            // The AND node is built only after every child has been rebuilt, so an exception in
            // any child means no partial filter is returned.
            andFilter = new LogicalAndFilter(filters);
            return andFilter;
        }

        /// <summary>
        /// Gets the <see cref="LogicalOrFilter"/> from <see cref="LogicalOrFilterModel"/>
        /// </summary>
        /// <param name="model">The <see cref="LogicalOrFilterModel"/></param>
        /// <returns>The <see cref="LogicalOrFilter"/>.</returns>
        private static LogicalOrFilter GetLogicalOrFilterFromModel(LogicalOrFilterModel model)
        {
            if (model == null)
            {
                return null;
            }

            IList<ElementFilter> filters = new List<ElementFilter>();

            // Same rebuild scheme as the AND case, ending in LogicalOrFilter instead.
            LogicalOrFilter orFilter;

            foreach (var em in model.FilterModels)
            {
                ElementFilter ef = GetElementFilterFromModel(em);
                if (ef != null)
                {
                    filters.Add(ef);
                }
            }

            orFilter = new LogicalOrFilter(filters);
            return orFilter;
        }

        /// <summary>
        /// Gets the <see cref="ElementLogicalFilter"/> from <see cref="ElementLogicalFilterModel"/>
        /// </summary>
        /// <param name="model">The <see cref="ElementLogicalFilterModel"/></param>
        /// <returns>The <see cref="ElementLogicalFilter"/>.</returns>
        private static ElementLogicalFilter GetLogicalFilterFromModel(ElementLogicalFilterModel model)
        {
            if (model == null)
            {
                return null;
            }
            ElementLogicalFilter elementLogicalFilter = null;

            // The concrete model type chooses the operator; a logical model of any other subtype
            // throws below, matching the read side, which produces only AND and OR models.
            if (model is LogicalAndFilterModel)
            {
                var andModel = model as LogicalAndFilterModel;
                elementLogicalFilter = GetLogicalAndFilterFromModel(andModel);
            }
            else if (model is LogicalOrFilterModel)
            {
                var orModel = model as LogicalOrFilterModel;
                elementLogicalFilter = GetLogicalOrFilterFromModel(orModel);
            }
            else
            {
                throw new InvalidDataException("model");
            }

            return elementLogicalFilter;
        }

        /// <summary>
        /// Gets the <see cref="ElementParameterFilter"/> from <see cref="ElementParameterFilterModel"/>
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private static ElementParameterFilter GetElementParameterFilterFromModel(ElementParameterFilterModel model)
        {
            if (model == null)
            {
                return null;
            }

            // Restores the flag captured from ElementParameterFilter.Inverted, passed to the
            // constructor below.
            bool invertFilter = model.Inverted;

            var rules = new  List<FilterRule>();
            IList<FilterRuleModel> ruleModels = model.RuleModels;

            // Every rule model is converted and added, including any that come back null; unlike
            // the logical builders, there is no null filter in this loop.
            foreach (FilterRuleModel rm in ruleModels)
            {
                FilterRule r = GetFilterRuleFromModel(rm);
                rules.Add(r);
            }
            // All rules go into one ElementParameterFilter, keeping their stored order and the
            // inverted flag.
            ElementParameterFilter elementParameterFilter = new ElementParameterFilter(rules, invertFilter);

            return elementParameterFilter;
        }

        /// <summary>
        /// Gets the <see cref="ElementFilter"/> from <see cref="ElementFilterModel"/>.
        /// </summary>
        /// <param name="model">The <see cref="ElementFilterModel"/></param>
        /// <returns>The <see cref="ElementFilter"/>.</returns>
        public static ElementFilter GetElementFilterFromModel(ElementFilterModel model)
        {
            if (model == null)
            {
                return null;
            }

            ElementFilter elemFilter = null;

            // Public entry for rebuilding a filter tree from its root model; the private logical
            // builders call it back for each child, which makes it the point of recursion.
            ElementLogicalFilterModel logicalModel = model as ElementLogicalFilterModel;
            if (logicalModel != null)
            {
                elemFilter = GetLogicalFilterFromModel(logicalModel);
            }
            else
            {
                ElementParameterFilterModel parameterModel = model as ElementParameterFilterModel;
                if (parameterModel != null)
                {
                    elemFilter = GetElementParameterFilterFromModel(parameterModel);
                }
                else
                {
                    // Models that are neither logical nor parameter-filter models throw, mirroring
                    // the read side.
                    throw new InvalidDataException("model");
                }
            }

            return elemFilter;
        }

        /// <summary>
        /// Gets <see cref="FilterCategoryRule"/> from <see cref="FilterCategoryRuleModel"/>.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private static FilterCategoryRule GetFilterCategoryRuleFromModel(FilterCategoryRuleModel model)
        {
            if (model == null)
            {
                return null;
            }
            // Each stored BuiltInCategory is turned back into an ElementId with the enum-based
            // ElementId constructor, reversing the integer cast done when reading.
            ICollection<ElementId> categoryIds = new List<ElementId>();
            foreach (BuiltInCategory bic in model.Categories)
            {
                ElementId id = new ElementId(bic);
                categoryIds.Add(id);
            }

            // The category rule is rebuilt from the whole id list at once; an empty Categories
            // list gives an empty id list.
            FilterCategoryRule categoryRule = new FilterCategoryRule(categoryIds);
            return categoryRule;
        }

        /// <summary>
        /// Gets <see cref="FilterInverseRule"/> from <see cref="FilterInverseRuleModel"/>.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private static FilterInverseRule GetFilterInverseRuleFromModel(FilterInverseRuleModel model)
        {
            if (model == null)
            {
                return null;
            }

            // The inner model is rebuilt through the general rule dispatcher, so nested inverses
            // unwind recursively; a null inner model is passed on as a null rule.
            FilterRuleModel innerRuleModel = model.InnerRuleModel;
            FilterRule rule = GetFilterRuleFromModel(innerRuleModel);

            FilterInverseRule inverseRule = new FilterInverseRule(rule);
            return inverseRule;
        }

        /// <summary>
        /// Gets <see cref="FilterDoubleRule"/> from <see cref="FilterDoubleRuleModel"/>
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private static FilterDoubleRule GetFilterDoubleRuleFromModel(FilterDoubleRuleModel model)
        {
            if (model == null)
            {
                return null;
            }

            // The integer parameter id saved on the read side becomes an ElementId again, and the
            // provider reads that parameter's value from each element being filtered.
            ParameterValueProvider provider = new ParameterValueProvider(new ElementId(model.RuleParameter));

            FilterNumericRuleEvaluator evaluator = null;
            // The switch is the reverse of the if-chain in GetFilterDoubleRuleModel; an enum value
            // outside the five cases, for example one read from a changed or hand-edited file,
            // throws.
            switch (model.Evaluator)
            {
                case NumericEvaluator.Equals:
                    evaluator = new FilterNumericEquals();
                    break;
                case NumericEvaluator.Greater:
                    evaluator = new FilterNumericGreater();
                    break;
                case NumericEvaluator.GreaterOrEqual:
                    evaluator = new FilterNumericGreaterOrEqual();
                    break;
                case NumericEvaluator.Less:
                    evaluator = new FilterNumericLess();
                    break;
                case NumericEvaluator.LessOrEqual:
                    evaluator = new FilterNumericLessOrEqual();
                    break;
                default:
                    throw new InvalidDataException("evaluator");
            }

            double value = model.RuleValue;

            // The tolerance comes from Constants.Epsilon rather than the file, so every rebuilt
            // double rule uses that same tolerance whatever the original rule had.
            FilterDoubleRule doubleRule = new FilterDoubleRule(provider, evaluator, value, Constants.Epsilon);
            return doubleRule;
        }

        /// <summary>
        /// Gets <see cref="FilterElementIdRule"/> from <see cref="FilterElementIdRuleModel"/>.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private static FilterElementIdRule GetFilterElementIdRuleFromModel(FilterElementIdRuleModel model)
        {
            if (model == null)
            {
                return null;
            }

            ParameterValueProvider provider = new ParameterValueProvider(new ElementId(model.RuleParameter));

            FilterNumericRuleEvaluator evaluator = null;
            // Same five-case mapping as the double rule; it must match the read-side chain in
            // GetFilterElementIdRuleModel.
            switch (model.Evaluator)
            {
                case NumericEvaluator.Equals:
                    evaluator = new FilterNumericEquals();
                    break;
                case NumericEvaluator.Greater:
                    evaluator = new FilterNumericGreater();
                    break;
                case NumericEvaluator.GreaterOrEqual:
                    evaluator = new FilterNumericGreaterOrEqual();
                    break;
                case NumericEvaluator.Less:
                    evaluator = new FilterNumericLess();
                    break;
                case NumericEvaluator.LessOrEqual:
                    evaluator = new FilterNumericLessOrEqual();
                    break;
                default:
                    throw new InvalidDataException("evaluator");
            }

            // The stored integer becomes the ElementId the rule compares against; nothing here
            // checks that an element with that id exists in the target document.
            ElementId value = new ElementId(model.RuleValue);

            FilterElementIdRule idRule = new FilterElementIdRule(provider, evaluator, value);
            return idRule;
        }

        /// <summary>
        /// Gets <see cref="FilterGlobalParameterAssociationRule"/> from
        /// <see cref="FilterGlobalParameterAssociationRuleModel"/>.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private static FilterGlobalParameterAssociationRule GetFilterGlobalParameterAssociationRuleFromModel(FilterGlobalParameterAssociationRuleModel model)
        {
            if (model == null)
            {
                return null;
            }

            ParameterValueProvider provider = new ParameterValueProvider(new ElementId(model.RuleParameter));

            FilterNumericRuleEvaluator evaluator = null;
            // Evaluator rebuild is identical to the other numeric rules.
            switch (model.Evaluator)
            {
                case NumericEvaluator.Equals:
                    evaluator = new FilterNumericEquals();
                    break;
                case NumericEvaluator.Greater:
                    evaluator = new FilterNumericGreater();
                    break;
                case NumericEvaluator.GreaterOrEqual:
                    evaluator = new FilterNumericGreaterOrEqual();
                    break;
                case NumericEvaluator.Less:
                    evaluator = new FilterNumericLess();
                    break;
                case NumericEvaluator.LessOrEqual:
                    evaluator = new FilterNumericLessOrEqual();
                    break;
                default:
                    throw new InvalidDataException("evaluator");
            }

            // The association target is restored from its stored integer id in the same way as an
            // element-id rule value.
            ElementId value = new ElementId(model.RuleValue);

            FilterGlobalParameterAssociationRule gpRule = new FilterGlobalParameterAssociationRule(provider, evaluator, value);
            return gpRule;
        }

        /// <summary>
        /// Gets <see cref="FilterIntegerRule"/> from <see cref="FilterIntegerRuleModel"/>.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private static FilterIntegerRule GetFilterIntegerRuleFromModel(FilterIntegerRuleModel model)
        {
            if (model == null)
            {
                return null;
            }

            ParameterValueProvider provider = new ParameterValueProvider(new ElementId(model.RuleParameter));

            FilterNumericRuleEvaluator evaluator = null;
            // Same evaluator switch as the other numeric rules, with the same throw for unknown
            // values.
            switch (model.Evaluator)
            {
                case NumericEvaluator.Equals:
                    evaluator = new FilterNumericEquals();
                    break;
                case NumericEvaluator.Greater:
                    evaluator = new FilterNumericGreater();
                    break;
                case NumericEvaluator.GreaterOrEqual:
                    evaluator = new FilterNumericGreaterOrEqual();
                    break;
                case NumericEvaluator.Less:
                    evaluator = new FilterNumericLess();
                    break;
                case NumericEvaluator.LessOrEqual:
                    evaluator = new FilterNumericLessOrEqual();
                    break;
                default:
                    throw new InvalidDataException("evaluator");
            }

            int value = model.RuleValue;

            // The int value goes back unchanged; together with the provider and evaluator this
            // completes the integer example traced in GetFilterIntegerRuleModel.
            FilterIntegerRule intRule = new FilterIntegerRule(provider, evaluator, value);
            return intRule;
        }

        /// <summary>
        /// Gets <see cref="FilterStringRule"/> from <see cref="FilterStringRuleModel"/>.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private static FilterStringRule GetFilterStringRuleFromModel(FilterStringRuleModel model)
        {
            if (model == null)
            {
                return null;
            }

            ParameterValueProvider provider = new ParameterValueProvider(new ElementId(model.RuleParameter));

            FilterStringRuleEvaluator evaluator = null;
            // Eight cases matching the eight string evaluator types the read side recognises;
            // other values throw.
            switch (model.Evaluator)
            {
                case StringEvaluator.BeginsWith:
                    evaluator = new FilterStringBeginsWith();
                    break;
                case StringEvaluator.Contains:
                    evaluator = new FilterStringContains();
                    break;
                case StringEvaluator.EndsWith:
                    evaluator = new FilterStringEndsWith();
                    break;
                case StringEvaluator.Equals:
                    evaluator = new FilterStringEquals();
                    break;
                case StringEvaluator.Greater:
                    evaluator = new FilterStringGreater();
                    break;
                case StringEvaluator.GreaterOrEqual:
                    evaluator = new FilterStringGreaterOrEqual();
                    break;
                case StringEvaluator.Less:
                    evaluator = new FilterStringLess();
                    break;
                case StringEvaluator.LessOrEqual:
                    evaluator = new FilterStringLessOrEqual();
                    break;
                default:
                    throw new InvalidDataException("evaluator");
            }

            string value = model.RuleString;

            // The fourth argument is Revit's case-sensitivity flag, fixed to true here because the
            // model has no field for it.
            FilterStringRule strRule = new FilterStringRule(provider, evaluator, value, true);
            return strRule;
        }

        /// <summary>
        /// Gets <see cref="SharedParameterApplicableRule"/> from
        /// <see cref="SharedParameterApplicableRuleModel"/>.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private static SharedParameterApplicableRule GetSharedParameterApplicableRuleFromModel(SharedParameterApplicableRuleModel model)
        {
            if (model == null)
            {
                return null;
            }

            string sharedParameterName = model.ParameterName;

            // Only the parameter name is needed, the single value the read side kept.
            var sharedParameterApplicableRule = new SharedParameterApplicableRule(
                sharedParameterName
            );

            return sharedParameterApplicableRule;
        }

        /// <summary>
        /// Gets <see cref="FilterNumericValueRule"/> from <see cref="FilterNumericValueRuleModel"/>.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private static FilterNumericValueRule GetFilterNumericValueRuleFromModel(FilterValueRuleModel model)
        {
            if (model == null)
            {
                return null;
            }

            FilterNumericValueRule numRule = null;

            // Cast order follows the read side: double, element id, global-parameter association,
            // integer. The first matching model type decides which rule is rebuilt.
            FilterDoubleRuleModel dbRuleModel = model as FilterDoubleRuleModel;
            if (dbRuleModel != null)
            {
                numRule = GetFilterDoubleRuleFromModel(dbRuleModel);
            }
            else
            {
                FilterElementIdRuleModel idRuleModel = model as FilterElementIdRuleModel;
                if (idRuleModel != null)
                {
                    numRule = GetFilterElementIdRuleFromModel(idRuleModel);
                }
                else
                {
                    FilterGlobalParameterAssociationRuleModel gpRuleModel =
                        model as FilterGlobalParameterAssociationRuleModel;
                    if (gpRuleModel != null)
                    {
                        numRule = GetFilterGlobalParameterAssociationRuleFromModel(gpRuleModel);
                    }
                    else
                    {
                        FilterIntegerRuleModel intRuleModel = model as FilterIntegerRuleModel;
                        if (intRuleModel != null)
                        {
                            numRule = GetFilterIntegerRuleFromModel(intRuleModel);
                        }
                        else
                        {
                            throw new InvalidDataException("model");
                        }
                    }
                }
            }

            return numRule;
        }

        /// <summary>
        /// Gets <see cref="FilterValueRule"/> from <see cref="FilterValueRuleModel"/>.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private static FilterValueRule GetFilterValueRuleFromModel(FilterValueRuleModel model)
        {
            if (model == null)
            {
                return null;
            }

            FilterValueRule valueRule = null;

            // Numeric models go through the numeric dispatcher and string models are rebuilt
            // directly; anything else throws.
            FilterNumericValueRuleModel numValueModel = model as FilterNumericValueRuleModel;
            if (numValueModel != null)
            {
                valueRule = GetFilterNumericValueRuleFromModel(numValueModel);
            }
            else
            {
                FilterStringRuleModel strRuleModel = model as FilterStringRuleModel;
                if (strRuleModel != null)
                {
                    valueRule = GetFilterStringRuleFromModel(strRuleModel);
                }
                else
                {
                    throw new InvalidDataException("model");
                }
            }

            return valueRule;
        }

        /// <summary>
        /// Gets <see cref="FilterRule"/> from <see cref="FilterRuleModel"/>.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private static FilterRule GetFilterRuleFromModel(FilterRuleModel model)
        {
            if (model == null)
            {
                return null;
            }

            FilterRule rule = null;

            // Mirrors GetFilterRuleModel's four families in the same order, so every rule model
            // the read side can produce has a matching branch here.
            FilterCategoryRuleModel categoryRuleModel = model as FilterCategoryRuleModel;
            if (categoryRuleModel != null)
            {
                rule = GetFilterCategoryRuleFromModel(categoryRuleModel);
            }
            else
            {
                FilterInverseRuleModel inverseRuleModel = model as FilterInverseRuleModel;
                if (inverseRuleModel != null)
                {
                    rule = GetFilterInverseRuleFromModel(inverseRuleModel);
                }
                else
                {
                    FilterValueRuleModel valueRuleModel = model as FilterValueRuleModel;
                    if (valueRuleModel != null)
                    {
                        rule = GetFilterValueRuleFromModel(valueRuleModel);
                    }
                    else
                    {
                        SharedParameterApplicableRuleModel sharedParameterApplicableRuleModel = 
                            model as SharedParameterApplicableRuleModel;
                        if (sharedParameterApplicableRuleModel != null)
                        {
                            rule = GetSharedParameterApplicableRuleFromModel(sharedParameterApplicableRuleModel);
                        }
                        else
                        {
                            throw new InvalidDataException("model");
                        }
                    }
                }
            }

            return rule;
        }

        /// <summary>
        /// Gets all <see cref="BuiltInCategory"/>s from model.
        /// </summary>
        /// <param name="model">The <see cref="ParameterFilterElementModel"/></param>
        /// <returns>All <see cref="BuiltInCategory"/>s.</returns>
        public static ICollection<ElementId> GetCategoriesFromModel(ParameterFilterElementModel model)
        {
            if (model == null)
            {
                return null;
            }
            // An empty BuiltInCategoryList gives an empty collection; only a null model gives
            // null.
            ICollection<ElementId> categories = new List<ElementId>();
            var builtInCategoryList = model.BuiltInCategoryList;
            foreach (BuiltInCategory bic in builtInCategoryList)
            {
                ElementId id = new ElementId(bic);
                categories.Add(id);
            }

            return categories;
        }

        /// <summary>
        /// Gets the entire <see cref="ElementFilter"/> from model.
        /// </summary>
        /// <param name="model">The <see cref="ParameterFilterElementModel"/></param>
        /// <returns>The <see cref="ElementFilter"/>.</returns>
        public static ElementFilter GetElementFilterFromModel(ParameterFilterElementModel model)
        {
            if (model == null)
            {
                return null;
            }

            // Only the nested FilterModel is rebuilt here; categories and name are handled
            // separately by GetCategoriesFromModel and CreateFilterFromModel.
            ElementFilter elemFilter = GetElementFilterFromModel(model.FilterModel);

            return elemFilter;
        }
        #endregion

        #region Create Revit ParameterFilterElement
        /// <summary>
        /// Create a new <see cref="ParameterFilterElement"/> in the <paramref name="doc"/>.
        /// </summary>
        /// <param name="model">The <see cref="ParameterFilterElementModel"/></param>
        /// <param name="doc">The document to be created in.</param>
        /// <returns></returns>
        public static ParameterFilterElement CreateFilterFromModel(
            ParameterFilterElementModel model,
            Document doc)
        {
            // The model check comes first, so a null model returns null even when doc is null;
            // only a non-null model with a null document throws.
            if (model == null)
            {
                return null;
            }

            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            string name = model.Name;

            // The categories are gathered before the filter tree is rebuilt, and both are passed
            // to ParameterFilterElement.Create below.
            ICollection<ElementId> categories = GetCategoriesFromModel(model);

            ParameterFilterElement filter = null;

            // The nested filter tree is rebuilt first because its presence decides which Create
            // overload is used; any unsupported node throws here, before anything is added to the
            // document.
            var elemFilter = GetElementFilterFromModel(model.FilterModel);

            // A null tree, which happens when FilterModel is null, creates a category-only filter
            // without rules; otherwise the rebuilt ElementFilter is attached at creation.
            if (elemFilter == null)
            {
                filter = ParameterFilterElement.Create(doc, name, categories);
            }
            else
            {
                // Creating the element changes the document, so callers need an open transaction
                // on doc.
                filter = ParameterFilterElement.Create(doc, name, categories, elemFilter);
            }

            return filter;
        }
        #endregion

        #region Read filter stack model from file
        /// <summary>
        /// Deserializes the filter element model from file that already saved.
        /// </summary>
        /// <param name="filePath">The file to read.</param>
        /// <returns>The <see cref="ParameterFilterElementModel"/> that stored the filter conditions.</returns>
        public static ParameterFilterElementModel ReadFilterModelBinary(string filePath)
        {
            // A null or empty path is rejected before the file is opened, with the same exception
            // type the save methods use.
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException("filePath");
            }

            ParameterFilterElementModel filter = null;
            // File.OpenRead throws if the file does not exist, so callers see an IO exception
            // instead of a null model.
            using (var fs = File.OpenRead(filePath))
            {
                // The custom binder is set before Deserialize, so every type name read from the
                // stream is resolved through ModelSerializationBinder rather than by the
                // formatter's default lookup.
                var bf = new BinaryFormatter { Binder = new ModelSerializationBinder() };
                // The cast throws InvalidCastException if the stream's root object is not a
                // ParameterFilterElementModel, for example a file written by some other serializer
                // call.
                filter = (ParameterFilterElementModel)bf.Deserialize(fs);
            }

            return filter;
        }

        /// <summary>
        /// XML counterpart of ReadFilterModelBinary, pairing with SaveFilterModelXml; reading goes
        /// through the model's own Load method instead of a formatter.
        /// </summary>
        public static ParameterFilterElementModel ReadFilterModelXml(string path)
        {
            // The path is checked by the AssertNotNullOrEmpty extension before Load is called.
            path.AssertNotNullOrEmpty(nameof(path));
            return ParameterFilterElementModel.Load(path);
        }
        #endregion
    }
}
