// Stand-in for the host's Autodesk.Revit.DB.FilterStringRule (RevitAPI): compares a text parameter.
namespace Autodesk.Revit.DB
{
    public class FilterStringRule : FilterValueRule
    {
        private readonly FilterStringRuleEvaluator evaluator;
        private readonly bool caseSensitive;

        public FilterStringRule(FilterableValueProvider valueProvider, FilterStringRuleEvaluator evaluator, string ruleString, bool caseSensitive)
            : base(valueProvider)
        {
            this.evaluator = evaluator ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(evaluator));
            RuleString = ruleString ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(ruleString));
            this.caseSensitive = caseSensitive;
        }

        public string RuleString { get; set; }

        public FilterStringRuleEvaluator GetEvaluator()
        {
            return evaluator;
        }

        internal override bool ElementPasses(Element element)
        {
            Parameter parameter = GetParameter(element);
            if (parameter == null || parameter.StorageType != StorageType.String)
            {
                return false;
            }
            return evaluator.Evaluate(parameter.AsString(), RuleString, caseSensitive);
        }
    }
}
