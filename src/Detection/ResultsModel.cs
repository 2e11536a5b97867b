/*
 * Stores rule results per document. An outer map keyed by document Guid holds, for each document,
 * a map from rule name to result, with rule names compared ignoring case. Any lookup for a
 * document creates its inner map on first use, so the read, add and remove methods all work on
 * documents not seen before. GetOrCreateResult returns the cached result for a rule, or builds one
 * whose concrete type follows the rule's detection type.
 */
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Detection
{
    /// <summary>
    /// 规则运行结果的数据模型。
    /// </summary>
    public sealed class ResultsModel
    {
        private Dictionary<Guid, Dictionary<string, IResult>> docResults;

        public Dictionary<string, IResult> GetDocAllResults(Guid docGuid)
        {
            if (!docResults.ContainsKey(docGuid))
            {
                // Created lazily with OrdinalIgnoreCase, so "RuleA" and "rulea" share one entry.
                // An empty Guid is not rejected here.
                docResults[docGuid] = new Dictionary<string, IResult>(StringComparer.OrdinalIgnoreCase);
            }
            return docResults[docGuid];
        }

        public IList<IResult> GetDocResultsList(Guid docGuid)
        {
            if (docGuid == Guid.Empty)
            {
                // Guid.Empty is refused up front, before GetDocAllResults would create an entry
                // for it.
                throw ExceptionHelper.ArgumentWrongType("docGuid");
            }
            var results = GetDocAllResults(docGuid);
            // Returns a snapshot, so later changes to the model do not show in the returned list.
            return results.Values.ToList();
        }

        /// <summary>
        /// 创建指定检查文件和指定规则的结果项。
        /// </summary>
        /// <param name="docGuid">检查文件的文档标识。</param>
        /// <param name="ruleName">规则名称。</param>
        /// <exception cref="ArgumentNullException">参数 ruleName 为 null。</exception>
        /// <exception cref="InvalidOperationException">规则不存在。</exception>
        public IResult GetOrCreateResult(Guid docGuid, string ruleName)
        {
            docGuid.AssertNotEmpty(nameof(docGuid));
            ruleName.AssertNotNullOrEmpty(nameof(ruleName));

            Dictionary<string, IResult> results = GetDocAllResults(docGuid);
            IResult result;
            if (results.TryGetValue(ruleName, out result))
            {
                return result;
            }

            // Reached only when no result is cached. The rule must exist in RuleManager or the
            // call throws.
            IRule rule = RuleManager.RulesModel.GetRule(ruleName);
            if (rule == null)
            {
                throw new InvalidOperationException("指定 ruleId 的规则不存在。");
            }
            Document doc = Workspace.GetDocument(docGuid);
            switch (rule.RuleType)
            {
                case DetectType.Collision:
                    result = new CollisionResult(doc, rule);
                    break;
                case DetectType.Cross:
                    result = new CrossResult(doc, rule);
                    break;
                case DetectType.Parallel:
                    result = new ParallelResult(doc, rule);
                    break;
                case DetectType.Opening:
                    result = new OpeningResult(doc, rule);
                    break;
                default: throw ExceptionHelper.EnumValueNotFound(typeof(DetectType), nameof(rule.RuleType));
            }

            // Caching the new result means later calls for the same document and rule return this
            // same instance.
            results[ruleName] = result;
            return result;
        }

        /// <summary>
        /// 添加规则执行结果。
        /// </summary>
        public void AddResult(Guid docGuid, string ruleName, IResult result)
        {
            var dict = GetDocAllResults(docGuid);
            result.AssertNotNull(nameof(result));

            // Dictionary.Add throws ArgumentException if the document already has a result under
            // this rule name, ignoring case. GetOrCreateResult, by contrast, reuses the existing
            // entry.
            dict.Add(ruleName, result);
        }

        public void RemoveResults(Guid docGuid)
        {
            var results = GetDocAllResults(docGuid);
            // Empties the document's map but keeps its entry in the outer map.
            results.Clear();
        }

        /// <summary>
        /// 删除指定结果 ID 的结果项。
        /// </summary>
        /// <param name="docGuid">检查文件的文档标识。</param>
        /// <param name="ruleName">规则名称。</param>
        /// <returns>如果删除则返回 true，否则返回 false。</returns>
        /// <exception cref="ArgumentNullException">参数 ruleName 为 null。</exception>
        public bool RemoveResult(Guid docGuid, string ruleName)
        {
            Dictionary<string, IResult> results = GetDocAllResults(docGuid);
            return results.Remove(ruleName);
        }

        public void Clear()
        {
            docResults.Clear();
        }

        public ResultsModel()
        {
            docResults = new Dictionary<Guid, Dictionary<string, IResult>>();
        }
    }
}
