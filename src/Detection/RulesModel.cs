using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Collections;

namespace Detection
{
    /// <summary>
    /// 整体规则模型
    /// </summary>
    public sealed class RulesModel : Singleton<RulesModel>
    {
        #region 构造方法

        /// <summary>
        /// Rules are grouped by DetectType; each list holds rules whose RuleType is that key when
        /// added through AddRule. Code below casts these lists to List&lt;IRule&gt;, so every value
        /// stored here must be a List&lt;IRule&gt;.
        /// </summary>
        private Dictionary<DetectType, IList<IRule>> m_rulesDic;

        private RulesModel()
        {
            m_rulesDic = new Dictionary<DetectType, IList<IRule>>();
        }

        /// <summary>
        /// 复制构造函数.
        /// </summary>
        /// <param name="other">其他RulesModel.</param>
        private RulesModel(RulesModel other)
        {
            // Builds a separate dictionary and new lists, and clones each rule with Clone(true),
            // so edits to the copy do not change the lists of the source model.
            m_rulesDic = new Dictionary<DetectType, IList<IRule>>();

            foreach (var keyValue in other.m_rulesDic)
            {

                DetectType key = keyValue.Key;
                IList<IRule> rules = keyValue.Value;

                IList<IRule> newRules = new List<IRule>();
                foreach (var rule in rules)
                {
                    IRule newRule = rule.Clone(true);
                    newRules.Add(newRule);
                }

                m_rulesDic[key] = newRules;
            }
        }

        #endregion

        /// <summary>
        /// 获得所有规则.
        /// </summary>
        /// <value>所有规则.</value>
        public IList<IRule> AllRules
        {
            get
            {
                IList<IRule> result = new List<IRule>();

                // Rules from every type are flattened, then sorted by Name; the caller gets a new
                // list, so adding to it does not change the model.
                foreach (var values in m_rulesDic.Values)
                {
                    result.AddRange(values);
                }

                // 进行排序

                return result.OrderBy(a => a.Name).ToList();
            }
        }

        /// <summary>
        /// 按类型获得规则.
        /// </summary>
        /// <param name="ruleType">规则类型.</param>
        /// <returns>规则集合.</returns>
        public IList<IRule> GetRules(DetectType ruleType)
        {
            // Reading an unknown type inserts an empty list for it, so after this call IsEmpty
            // returns false even though no rule exists.
            if (!m_rulesDic.ContainsKey(ruleType))
            {
                m_rulesDic[ruleType] = new List<IRule>();
            }

            // Returns the stored list itself; adding to or removing from it changes the model
            // directly and skips the id and name checks of AddRule.
            return m_rulesDic[ruleType];
        }

        /// <summary>
        /// Gets the rules.
        /// </summary>
        /// <param name="ruleType">Type of the rule.</param>
        /// <param name="name">The name.</param>
        /// <returns>IRule.</returns>
        public IList<IRule> GetRules(DetectType ruleType, string name)
        {
            // The as-cast yields null if the stored list is not a List<IRule>, which would make
            // FindAll throw; only lists created here are stored.
            List<IRule> rules = this.GetRules(ruleType) as List<IRule>;
            // Unlike GetFirstRule, this returns every rule of the type whose name matches ignoring
            // case, possibly an empty list.
            return rules.FindAll(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// 按 ID 集合获得规则.
        /// </summary>
        /// <param name="ruleIds">规则标识集合.</param>
        /// <returns>规则集合.</returns>
        public IList<IRule> GetRules(IEnumerable<Guid> ruleIds)
        {
            List<IRule> rules = new List<IRule>();

            foreach (var item in m_rulesDic)
            {
                var l = item.Value;
                // A rule matches if its UniqueId is anywhere in ruleIds; ruleIds is scanned once
                // per rule, so pass a set for large inputs.
                List<IRule> tempRules = l.Where(a => ruleIds.Contains(a.UniqueId)).ToList();
                rules.AddRange(tempRules);
            }

            return rules;
        }

        /// <summary>
        /// 按名称集合获得规则.如果有相同名称的规则，返回最前面的那一个.
        /// </summary>
        /// <param name="names">规则名称集合.</param>
        /// <returns>规则集合.</returns>
        public IList<IRule> GetRules(IEnumerable<string> names)
        {
            IList<IRule> rules = new List<IRule>();

            foreach (var item in m_rulesDic)
            {
                var l = item.Value;
                // Every matching rule is taken, but only the first one found for each name.
                foreach (IRule rule in l.Where(a => names.Contains(a.Name, StringComparer.OrdinalIgnoreCase)))
                {
                    if (!rules.Any(r => r.Name.OrdinalEquals(rule.Name, true)))
                    {
                        rules.Add(rule);
                    }
                }
            }

            return rules;
        }

        /// <summary>
        /// 按类别和标识获得规则.
        /// </summary>
        /// <param name="ruleType">规则类别.</param>
        /// <param name="ruleId">规则唯一标识.</param>
        /// <returns>规则.</returns>
        public IRule GetRule(DetectType ruleType, Guid ruleId)
        {
            IList<IRule> rules = this.GetRules(ruleType);
            return rules.FirstOrDefault(a => a.UniqueId == ruleId);
        }

        /// <summary>
        /// Gets the rule.
        /// </summary>
        /// <param name="ruleType">Type of the rule.</param>
        /// <param name="name">The name.</param>
        /// <returns>IRule.</returns>
        internal IRule GetRule(DetectType ruleType, string name)
        {
            IList<IRule> rules = this.GetRules(ruleType);
            return rules.FirstOrDefault(a => a.Name.OrdinalEquals(name, true));
        }

        /// <summary>
        /// Gets the rule.
        /// </summary>
        /// <param name="ruleId">The rule identifier.</param>
        /// <returns>IRule.</returns>
        public IRule GetRule(Guid ruleId)
        {
            // Searches every type in dictionary order and returns the first rule with this id, or
            // null if none.
            foreach (var item in m_rulesDic)
            {
                var l = item.Value;
                IRule tempRule = l.FirstOrDefault(a => a.UniqueId == ruleId);
                if (tempRule != null)
                {
                    return tempRule;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the rule.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>IRule.</returns>
        public IRule GetRule(string name)
        {
            foreach (var item in m_rulesDic)
            {
                var l = item.Value;
                IRule tempRule = l.FirstOrDefault(a => a.Name.OrdinalEquals(name, true));
                if (tempRule != null)
                {
                    return tempRule;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the first rule.
        /// </summary>
        /// <param name="ruleType">Type of the rule.</param>
        /// <param name="name">The name.</param>
        /// <returns>IRule.</returns>
        public IRule GetFirstRule(DetectType ruleType, string name)
        {
            IList<IRule> rules = this.GetRules(ruleType);
            return rules.FirstOrDefault(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Determines whether [contains name] [the specified name].
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>bool.</returns>
        public bool ExistsName(string name)
        {
            foreach (var item in m_rulesDic.Values)
            {
                if (item.Any(a => a.Name.OrdinalEquals(name, true)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether [contains uniqueId] [the specified uniqueId].
        /// </summary>
        /// <param name="uniqueId">The uniqueId.</param>
        /// <returns>bool.</returns>
        public bool ExistsId(Guid uniqueId)
        {
            foreach (var item in m_rulesDic.Values)
            {
                if (item.Any(a => a.UniqueId == uniqueId))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds the rule.
        /// </summary>
        /// <param name="rule">The rule.</param>
        public void AddRule(IRule rule)
        {
            // Ids and names must both be unique across all types, not only within the rule's own
            // type; names are compared ignoring case.
            rule.AssertNotNull("rule");

            if (this.ExistsId(rule.UniqueId))
            {
                throw new ArgumentException("规则 UniqueId 已存在。");
            }

            if (this.ExistsName(rule.Name))
            {
                throw new ArgumentException("规则名称已存在。");
            }

            // The rule goes into the list for its own RuleType, creating that list if needed.
            IList<IRule> rules = GetRules(rule.RuleType);
            rules.Add(rule);
        }

        /// <summary>
        /// 移除指定标识的规则.
        /// </summary>
        /// <param name="ruleId">规则唯一标识.</param>
        /// <returns>移除成功返回 true， 否则返回 false .</returns>
        public bool RemoveRule(Guid ruleId)
        {
            // Stops at the first type where something was removed; other types are not searched
            // after that.
            foreach (var item in m_rulesDic)
            {
                var l = item.Value as List<IRule>;

                var count = l.RemoveAll(a => a.UniqueId == ruleId);
                if (count > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Deletes the rule.
        /// </summary>
        /// <param name="rule">The rule.</param>
        public bool DeleteRule(IRule rule)
        {
            // GetRules never returns null, so the null branch only covers a stored list that is
            // not a List<IRule>. Only the list of the rule's own type is searched.
            List<IRule> rules = this.GetRules(rule.RuleType) as List<IRule>;
            if (rules == null)
            {
                return false;
            }

            return rules.RemoveAll(a => a.UniqueId == rule.UniqueId) > 0;
        }

        /// <summary>
        /// Gets the name of the unique.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="ignoreCase">if set to <c>true</c> [ignore case].</param>
        /// <returns>System.String.</returns>
        public string GetUniqueRuleName(string name, bool ignoreCase = true)
        {
            // Appends "(1)", "(2)" and so on until free; for "Wall" with "Wall" and "Wall(1)"
            // taken the result is "Wall(2)". Name checks always ignore case, whatever ignoreCase
            // is.
            if (!this.ExistsName(name))
            {
                return name;
            }

            string name2 = null;

            int count = 0;
            do
            {
                name2 = name + string.Format("({0})", ++count);
            }
            while (this.ExistsName(name2));

            return name2;
        }

        /// <summary>
        /// Determines whether this instance is empty.
        /// </summary>
        /// <returns>bool.</returns>
        public bool IsEmpty()
        {
            // True only when no type key exists; a type with an empty list counts as not empty.
            return this.m_rulesDic.IsEmpty();
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            // Drops all types and their lists; lists returned earlier by GetRules stay with the
            // caller but are no longer part of the model.
            m_rulesDic.Clear();
        }

        /// <summary>
        /// Clone this instance.
        /// </summary>
        /// <returns Type="RulesModel">RulesModel.</returns>
        public RulesModel Clone()
        {
            // Returns a deep copy through the private copy constructor; the copy is a separate
            // model, not the shared instance.
            return new RulesModel(this);
        }
    }
}
