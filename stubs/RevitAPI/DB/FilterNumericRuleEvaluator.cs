// Stand-in for the host's Autodesk.Revit.DB.FilterNumericRuleEvaluator and its kinds (RevitAPI).
namespace Autodesk.Revit.DB
{
    public abstract class FilterNumericRuleEvaluator : APIObject
    {
        internal FilterNumericRuleEvaluator()
        {
        }

        public bool Evaluate(double value, double ruleValue, double epsilon)
        {
            int sign = System.Math.Abs(value - ruleValue) <= epsilon ? 0 : (value < ruleValue ? -1 : 1);
            return Accepts(sign);
        }

        public bool Evaluate(int value, int ruleValue)
        {
            return Accepts(value.CompareTo(ruleValue));
        }

        /// <summary>Whether the comparison's outcome (-1 less, 0 equal, 1 greater) meets the evaluator.</summary>
        internal abstract bool Accepts(int sign);
    }

    public class FilterNumericEquals : FilterNumericRuleEvaluator
    {
        internal override bool Accepts(int sign)
        {
            return sign == 0;
        }
    }

    public class FilterNumericGreater : FilterNumericRuleEvaluator
    {
        internal override bool Accepts(int sign)
        {
            return sign > 0;
        }
    }

    public class FilterNumericGreaterOrEqual : FilterNumericRuleEvaluator
    {
        internal override bool Accepts(int sign)
        {
            return sign >= 0;
        }
    }

    public class FilterNumericLess : FilterNumericRuleEvaluator
    {
        internal override bool Accepts(int sign)
        {
            return sign < 0;
        }
    }

    public class FilterNumericLessOrEqual : FilterNumericRuleEvaluator
    {
        internal override bool Accepts(int sign)
        {
            return sign <= 0;
        }
    }
}
