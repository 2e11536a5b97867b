// Stand-in for the host's Autodesk.Revit.DB.FilterStringRuleEvaluator and its kinds (RevitAPI).
using System;

namespace Autodesk.Revit.DB
{
    public abstract class FilterStringRuleEvaluator : APIObject
    {
        internal FilterStringRuleEvaluator()
        {
        }

        public bool Evaluate(string lhs, string rhs, bool caseSensitive)
        {
            return Compare(lhs ?? string.Empty, rhs ?? string.Empty,
                caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
        }

        internal abstract bool Compare(string value, string ruleValue, StringComparison comparison);
    }

    public class FilterStringEquals : FilterStringRuleEvaluator
    {
        internal override bool Compare(string value, string ruleValue, StringComparison comparison)
        {
            return string.Equals(value, ruleValue, comparison);
        }
    }

    public class FilterStringBeginsWith : FilterStringRuleEvaluator
    {
        internal override bool Compare(string value, string ruleValue, StringComparison comparison)
        {
            return value.StartsWith(ruleValue, comparison);
        }
    }

    public class FilterStringEndsWith : FilterStringRuleEvaluator
    {
        internal override bool Compare(string value, string ruleValue, StringComparison comparison)
        {
            return value.EndsWith(ruleValue, comparison);
        }
    }

    public class FilterStringContains : FilterStringRuleEvaluator
    {
        internal override bool Compare(string value, string ruleValue, StringComparison comparison)
        {
            return value.IndexOf(ruleValue, comparison) >= 0;
        }
    }

    public class FilterStringGreater : FilterStringRuleEvaluator
    {
        internal override bool Compare(string value, string ruleValue, StringComparison comparison)
        {
            return string.Compare(value, ruleValue, comparison) > 0;
        }
    }

    public class FilterStringGreaterOrEqual : FilterStringRuleEvaluator
    {
        internal override bool Compare(string value, string ruleValue, StringComparison comparison)
        {
            return string.Compare(value, ruleValue, comparison) >= 0;
        }
    }

    public class FilterStringLess : FilterStringRuleEvaluator
    {
        internal override bool Compare(string value, string ruleValue, StringComparison comparison)
        {
            return string.Compare(value, ruleValue, comparison) < 0;
        }
    }

    public class FilterStringLessOrEqual : FilterStringRuleEvaluator
    {
        internal override bool Compare(string value, string ruleValue, StringComparison comparison)
        {
            return string.Compare(value, ruleValue, comparison) <= 0;
        }
    }
}
