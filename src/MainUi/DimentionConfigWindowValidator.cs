/*
 * Checks the step sizes entered in the dimension configuration view model for round ducts,
 * rectangular ducts, cable trays, pipes and conduits, and gives each one the same allowed range of
 * 0 to 9999.
 */
using Common;
using FluentValidation;
using static FluentValidation.DefaultValidatorOptions;
using static FluentValidation.DefaultValidatorExtensions;


namespace MainUi
{
    public class DimentionConfigWindowValidator : FluentValidator<Detection.DimentionConfigWindowViewModel>
    {
        public DimentionConfigWindowValidator()
        {
            // Each rule stops at its first failing check. For example, 10000 reports only the "too
            // large" message, while -1 passes the upper bound and then fails with the "cannot be
            // negative" message.
            CascadeMode = CascadeMode.StopOnFirstFailure;
            RuleFor(x => x.RoundDuctStepSize).LessThanOrEqualTo(9999).WithMessage("数值不能太大").GreaterThanOrEqualTo(0)
                .WithMessage("数值不能为负值。");
            RuleFor(x => x.RectDuctStepSize).LessThanOrEqualTo(9999).WithMessage("数值不能太大").GreaterThanOrEqualTo(0)
                .WithMessage("数值不能为负值。");
            RuleFor(x => x.CableTrayStepSize).LessThanOrEqualTo(9999).WithMessage("数值不能太大").GreaterThanOrEqualTo(0)
                .WithMessage("数值不能为负值。");
            RuleFor(x => x.PipeStepSize).LessThanOrEqualTo(9999).WithMessage("数值不能太大").GreaterThanOrEqualTo(0)
                .WithMessage("数值不能为负值。");
            RuleFor(x => x.ConduitStepSize).LessThanOrEqualTo(9999).WithMessage("数值不能太大").GreaterThanOrEqualTo(0)
                .WithMessage("数值不能为负值。");
        }
    }
}
