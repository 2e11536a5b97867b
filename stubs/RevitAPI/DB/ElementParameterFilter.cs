// Stand-in for the host's Autodesk.Revit.DB.ElementParameterFilter (RevitAPI): passes elements that meet
// all of its parameter rules.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementParameterFilter : ElementSlowFilter
    {
        private readonly List<FilterRule> rules;

        public ElementParameterFilter(FilterRule rule)
            : this(rule, false)
        {
        }

        public ElementParameterFilter(FilterRule rule, bool inverted)
            : this(new[] { rule ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(rule)) }, inverted)
        {
        }

        public ElementParameterFilter(IList<FilterRule> rules)
            : this(rules, false)
        {
        }

        public ElementParameterFilter(IList<FilterRule> rules, bool inverted)
            : base(inverted)
        {
            if (rules == null || rules.Count == 0 || rules.Any(r => r == null))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The rules must be given and not null.");
            }
            this.rules = rules.ToList();
        }

        public IList<FilterRule> GetRules()
        {
            return rules.ToList();
        }

        internal override bool Matches(Element element)
        {
            return rules.All(r => r.ElementPasses(element));
        }
    }
}
