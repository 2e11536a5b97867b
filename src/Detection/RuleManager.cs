/*
 * Manages detection rules. It creates them by type, keeps them in the shared RulesModel registry,
 * and stores each one as a ".rule" file in the rules directory. LoadRules fills the registry from
 * the XML files in that directory, and the batch add, save, delete and rename methods keep the
 * registry and the files matching. On load and on XML save, a rule's name is always reset from its
 * file name, so the file name sets the name. One temporary opening rule is held outside the
 * registry, and both GetRule overloads return it when the configured temp name is asked for.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using Common;

namespace Detection
{
    public static class RuleManager
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetRulePath(IRule rule)
        {
            rule.AssertNotNull(nameof(rule));
            // An existing file path wins, so a rule that was loaded or saved keeps its file even
            // after it is renamed. Only rules without a path get a name-based path.
            if (!string.IsNullOrEmpty(rule.FilePath)) return rule.FilePath;
            return GetNewRulePath(rule);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetNewRulePath(IRule rule)
        {
            rule.AssertNotNull(nameof(rule));
            // The path is always built from the current Name, e.g. Name "A" gives
            // "<rulesDir>/A.rule". RenameRules relies on this to find a rule's new location.
            var dir = AppContext.AppPathUtils.GetRulesDir();
            var fileName = rule.Name + ".rule";
            var path = Path.Combine(dir, fileName);
            path = Path.ChangeExtension(path, ".rule");
            return path;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IRule CreateRule(DetectType ruleType, string name)
        {
            // Each rule type sets the name on construction, and it is set again below so every
            // branch leaves Name equal to the argument. An unknown type throws before result is
            // used, so result is never null at that point.
            name.AssertNotNullOrEmpty(nameof(name));

            IRule result = null;
            switch (ruleType)
            {
                case DetectType.Collision:
                    result = new CollisionRule(name);
                    break;
                case DetectType.Parallel:
                    result = new ParallelRule(name);
                    break;
                case DetectType.Cross:
                    result = new CrossRule(name);
                    break;
                case DetectType.Opening:
                    result = OpeningRule.Create(name);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(ruleType));
            }

            result.Name = name;
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static OpeningRule CreateOpeningTempRule()
        {
            // Replaces any earlier temp rule. The temp rule is not added to RulesModel, so only
            // GetRule's name check can reach it.
            OpeningTempRule = OpeningRule.CreateTempRule(AppContext.Global.OpeningTempRuleName);
            return OpeningTempRule;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ClearOpeningTempRule()
        {
            OpeningTempRule = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDefaultRuleName(DetectType ruleType)
        {
            // Gives a fixed default display name for each rule type. Unknown types throw, the same
            // as in CreateRule.
            switch (ruleType)
            {
                case DetectType.Collision:
                    return "碰撞检查规则";
                case DetectType.Parallel:
                    return "平行净距规则";
                case DetectType.Cross:
                    return "交叉净距规则";
                case DetectType.Opening:
                    return "孔洞和套管规则";
                default:
                    throw new ArgumentOutOfRangeException(nameof(ruleType));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IRule GetRule(string name)
        {
            // Returns OpeningTempRule before the registry is searched. It may be null if
            // CreateOpeningTempRule was never called or ClearOpeningTempRule has run.
            if (name.OrdinalEquals(AppContext.Global.OpeningTempRuleName, false)) return OpeningTempRule;
            return RulesModel.GetRule(name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IRule GetRule(DetectType ruleType, string name)
        {
            // Unlike the single-argument overload, the temp name is only matched when the type is
            // Opening. Other types with that name go to the registry.
            if (ruleType == DetectType.Opening &&
                name.OrdinalEquals(AppContext.Global.OpeningTempRuleName, false))
            {
                return OpeningTempRule;
            }
            return RulesModel.GetRule(ruleType, name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DeleteRuleFile(IRule rule)
        {
            if (File.Exists(rule.FilePath)) File.Delete(rule.FilePath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReplaceRuleData(IRule rule, IRule other)
        {
            rule.AssertNotNull(nameof(rule));
            other.AssertNotNull(nameof(other));
            // Copying between rule types is refused, because the records of one type would not fit
            // the other.
            if (rule.RuleType != other.RuleType) throw new ArgumentException("规则类型不匹配。");
            // 同一个规则对象无需复制，否则清空记录时会把要复制的记录一起清掉
            if (ReferenceEquals(rule, other)) return;

            // 根据不同的规则类型复制不同的数据
            var openingRule = rule as OpeningRule;
            var openingOtherRule = other as OpeningRule;

            // Name, settings and records are copied, but FilePath is not. The target keeps its own
            // file even when it takes on another rule's name.
            rule.Name = other.Name;
            rule.Insulation = other.Insulation;
            rule.PipingCriterion = other.PipingCriterion;
            // WallOpeningOrthogonal exists only on OpeningRule, so it is copied only when both
            // sides are opening rules. With the type check above, that means both or neither.
            if (openingRule != null && openingOtherRule != null)
            {
                openingRule.WallOpeningOrthogonal = openingOtherRule.WallOpeningOrthogonal;
            }

            rule.Records.Clear();
            rule.Records.AddRange(other.Records);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ApplyModifiedRules(IList<IRule> rules)
        {
            rules.AssertNotNull(nameof(rules));
            foreach (var otherRule in rules)
            {
                // Each edited copy is matched to its registry rule by type and UniqueId. Its data
                // is then copied into that object, so references to the registry rule stay valid.
                var rule = RulesModel.GetRule(otherRule.RuleType, otherRule.UniqueId);
                ReplaceRuleData(rule, otherRule);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SaveRuleBinary(IRule rule, string path)
        {
            if (rule == null) throw new ArgumentNullException(nameof(rule));
            if (string.IsNullOrEmpty(path)) throw new ArgumentNullException(nameof(path));
            var formatter = new BinaryFormatter();

            // 先创建或打开规则文件
            using (var fs = File.Create(path))
            {
                // File.Create truncates an existing file, so the old content is fully replaced.
                formatter.Serialize(fs, rule);
            }
            // FilePath is set only after serialization succeeds, so a failed write leaves the
            // previous path.
            rule.FilePath = path;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SaveRuleXml(IRule rule, string path)
        {
            if(rule == null) throw new ArgumentNullException(nameof(rule));
            if (string.IsNullOrEmpty(path)) throw new ArgumentNullException(nameof(path));
            
            XmlSerializeHelper.SaveAs(rule, path);

            // The name is taken from the file name after writing. For example, saving to
            // "x/B.rule" makes the in-memory Name "B", while the file holds the name it had before
            // the save.
            var ruleName = Path.GetFileNameWithoutExtension(path);
            rule.Name = ruleName;
            rule.FilePath = path;
            // The parent links of the rule's children are rebuilt after the save, the same as
            // after a load.
            rule.RefreshChildrenParent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IRule LoadRuleBinary(string path)
        {
            if (string.IsNullOrEmpty(path)) throw new ArgumentNullException(nameof(path));
            var formatter = new BinaryFormatter { Binder = new ModelSerializationBinder() };

            IRule rule = null;
            using (var fs = File.OpenRead(path))
            {
                rule = (IRule)formatter.Deserialize(fs);
            }
            // The path is set after deserializing, so the in-memory rule always points at the file
            // it was read from.
            rule.FilePath = path;
            return rule;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IRule LoadRuleXml(string filePath)
        {
            filePath.AssertNotNullOrEmpty(nameof(filePath));
            var rule = XmlSerializeHelper.Load<IRule>(filePath);
            // The file name overrides any name stored inside the XML.
            rule.Name = Path.GetFileNameWithoutExtension(filePath);
            rule.FilePath = filePath;
            rule.RefreshChildrenParent();
            return rule;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void LoadRulesInDir(string dir)
        {
            var folder = new DirectoryInfo(dir);
            // A missing rules directory is not an error. The registry just stays empty.
            if (!folder.Exists) return;

            // Only files with the ".rule" extension are read. Each one is parsed as XML and added
            // in the order the directory returns them.
            var files = folder.GetFiles("*.rule");
            foreach (var file in files)
            {
                var rule = LoadRuleXml(file.FullName);
                RulesModel.AddRule(rule);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LoadRules(bool fromFile = false)
        {
            // With fromFile true, the registry is cleared, so the directory is always reread.
            // Otherwise the rules are loaded only on first use, while the registry is still empty.
            if (fromFile)
            {
                RulesModel.Clear();
            }

            // 已经有规则了
            if (!RulesModel.IsEmpty()) return;

            var rulesDir = AppContext.AppPathUtils.GetRulesDir();
            LoadRulesInDir(rulesDir);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddRulesAndFiles(IList<IRule> rules)
        {
            foreach (var rule in rules)
            {
                // The rule is registered first and then saved. For a rule with no FilePath, the
                // path comes from its Name, and SaveRuleXml then sets FilePath and resets Name
                // from that path.
                RulesModel.AddRule(rule);
                var path = GetRulePath(rule);
                SaveRuleXml(rule, path);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DeleteRulesAndFiles(IList<Guid> ruleIds)
        {
            foreach (var ruleId in ruleIds)
            {
                var rule = RulesModel.GetRule(ruleId);
                // The path is taken before the rule is removed from the registry, because the rule
                // object is needed to work it out.
                var path = GetRulePath(rule);
                var find = RulesModel.RemoveRule(ruleId);
                File.Delete(path);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SaveModifiedRules(IList<Guid> ruleIds)
        {
            foreach (var ruleId in ruleIds)
            {
                var rule = RulesModel.GetRule(ruleId);
                // The rule is saved back to its existing FilePath. Its Name is then reset to match
                // that file's name.
                var path = rule.FilePath;
                SaveRuleXml(rule, path);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RenameRules(IList<Guid> ruleIds)
        {
            ruleIds.AssertNotNull(nameof(ruleIds));
            foreach (var ruleId in ruleIds)
            {
                var rule = RulesModel.GetRule(ruleId);
                var oldPath = rule.FilePath;
                // The new path is built from the rule's current Name, and the file is moved there.
                // FilePath is then updated so later saves go to the new file.
                var newPath = GetNewRulePath(rule);
                if (newPath.OrdinalEquals(oldPath, true)) File.Delete(newPath);
                File.Move(oldPath, newPath);
                rule.FilePath = newPath;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsRuleFile(string fullFileName)
        {
            try
            {
                if (File.Exists(fullFileName))
                {
                    throw new NotImplementedException();
                }

                return false;
            }
            catch (Exception e)
            {
                e.Diagnostic();
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static RuleManager()
        {
            // Every caller of RuleManager shares this one RulesModel instance.
            RulesModel = Common.Singleton<RulesModel>.Instance;
        }

        public static RulesModel RulesModel { [MethodImpl(MethodImplOptions.NoInlining)] get; }

        /// <summary>
        /// Only CreateOpeningTempRule and ClearOpeningTempRule set this. It is null until the first
        /// create and after a clear.
        /// </summary>
        public static OpeningRule OpeningTempRule
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }
    }
}
