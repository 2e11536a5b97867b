// Stand-in for the host's Autodesk.Revit.DB.FilterNumericValueRule and its kinds (RevitAPI): FilterDoubleRule,
// FilterIntegerRule, FilterElementIdRule and FilterGlobalParameterAssociationRule.
namespace Autodesk.Revit.DB
{
    public abstract class FilterNumericValueRule : FilterValueRule
    {
        private readonly FilterNumericRuleEvaluator evaluator;

        internal FilterNumericValueRule(FilterableValueProvider valueProvider, FilterNumericRuleEvaluator evaluator)
            : base(valueProvider)
        {
            this.evaluator = evaluator ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(evaluator));
        }

        public FilterNumericRuleEvaluator GetEvaluator()
        {
            return evaluator;
        }
    }

    public class FilterDoubleRule : FilterNumericValueRule
    {
        public FilterDoubleRule(FilterableValueProvider valueProvider, FilterNumericRuleEvaluator evaluator, double ruleValue, double epsilon)
            : base(valueProvider, evaluator)
        {
            RuleValue = ruleValue;
            Epsilon = epsilon;
        }

        public double RuleValue { get; set; }

        public double Epsilon { get; set; }

        internal override bool ElementPasses(Element element)
        {
            Parameter parameter = GetParameter(element);
            if (parameter == null || parameter.StorageType != StorageType.Double)
            {
                return false;
            }
            return GetEvaluator().Evaluate(parameter.AsDouble(), RuleValue, Epsilon);
        }
    }

    public class FilterIntegerRule : FilterNumericValueRule
    {
        public FilterIntegerRule(FilterableValueProvider valueProvider, FilterNumericRuleEvaluator evaluator, int ruleValue)
            : base(valueProvider, evaluator)
        {
            RuleValue = ruleValue;
        }

        public int RuleValue { get; set; }

        internal override bool ElementPasses(Element element)
        {
            Parameter parameter = GetParameter(element);
            if (parameter == null || parameter.StorageType != StorageType.Integer)
            {
                return false;
            }
            return GetEvaluator().Evaluate(parameter.AsInteger(), RuleValue);
        }
    }

    public class FilterElementIdRule : FilterNumericValueRule
    {
        public FilterElementIdRule(FilterableValueProvider valueProvider, FilterNumericRuleEvaluator evaluator, ElementId ruleValue)
            : base(valueProvider, evaluator)
        {
            RuleValue = ruleValue ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(ruleValue));
        }

        public ElementId RuleValue { get; set; }

        internal override bool ElementPasses(Element element)
        {
            Parameter parameter = GetParameter(element);
            if (parameter == null || parameter.StorageType != StorageType.ElementId)
            {
                return false;
            }
            return GetEvaluator().Evaluate(parameter.AsElementId().IntegerValue, RuleValue.IntegerValue);
        }
    }

    /// <summary>Compares the id of the global parameter a parameter is associated with; the model holds no
    /// global parameters, so every parameter's association is the invalid id.</summary>
    public class FilterGlobalParameterAssociationRule : FilterNumericValueRule
    {
        public FilterGlobalParameterAssociationRule(FilterableValueProvider valueProvider, FilterNumericRuleEvaluator evaluator, ElementId ruleValue)
            : base(valueProvider, evaluator)
        {
            RuleValue = ruleValue ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(ruleValue));
        }

        public ElementId RuleValue { get; set; }

        internal override bool ElementPasses(Element element)
        {
            Parameter parameter = GetParameter(element);
            if (parameter == null)
            {
                return false;
            }
            return GetEvaluator().Evaluate(ElementId.InvalidElementId.IntegerValue, RuleValue.IntegerValue);
        }
    }
}
