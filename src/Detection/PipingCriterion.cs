/*
 * Tests an MEP curve element by its size against a fixed number: a duct or cable tray uses its
 * diameter when round or else the larger of width and height, and a pipe or conduit uses its
 * diameter. Value is read in the unit of the rule named by RuleName, or millimetres without one,
 * converted to internal units and compared using Evaluator. The result is negated when Inverted is
 * set, which is the default. Elements that fail ElementPredicates.IsRegularMep match with no
 * comparison, and the named rule is fetched from RuleManager and cached.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;

using Common;

using RevitCommon;


namespace Detection
{
    [Serializable]
    public class PipingCriterion : ICriterion
    {
        private NumericEvaluator m_evaluator;
        /// <summary>
        /// Threshold as an integer in the unit chosen in IsMatch, so a fractional threshold cannot
        /// be expressed.
        /// </summary>
        private int m_value;

        //// 反向比较。
        private bool       m_inverted = true;
        //// 规则名称，用于匹配管道类型、坡度。
        private string     m_ruleName;
        //// 缓存的规则。
        [NonSerialized]
        private Getter<IRule> m_ruleGetter;

        /// <summary>
        /// 根据规则名称，管道对象，获取对应的规则对象。可设置强制更新。
        /// </summary>
        /// <param name="refresh"></param>
        /// <returns></returns>
        private IRule GetRule(bool refresh = false)
        {
            // Without a rule name no lookup is made and IsMatch falls back to millimetres.
            if (string.IsNullOrEmpty(RuleName))
            {
                return null;
            }
            // 读取规则。可强制更新
            if (refresh || !Getter.HasValue(m_ruleGetter))
            {
                // Runs on the first call or when refresh is true; otherwise the cached rule is
                // returned without asking RuleManager.
                var rule = RuleManager.GetRule(RuleName);
                Getter.SetValue(ref m_ruleGetter, rule);
            }
            return m_ruleGetter.Value;
        }

        public PipingCriterion()
        {
            // Inverted starts true in every constructor, so a new criterion reports elements whose
            // size fails the comparison.
            m_inverted = true;
        }

        protected PipingCriterion(PipingCriterion other)
        {
            m_inverted = true;

            // Copies evaluator, value, inversion and rule name but not the cached rule, which the
            // copy loads on its own first use.
            other.AssertNotNull("other");

            Evaluator     = other.Evaluator;
            Value         = other.Value;
            Inverted      = other.Inverted;
            RuleName      = other.RuleName;
        }

        /// <summary>
        /// 布尔运算器。
        /// </summary>
        public NumericEvaluator Evaluator
        {
            get { return m_evaluator; }
            set { m_evaluator = value; }
        }

        /// <summary>
        /// 值。
        /// </summary>
        public int Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        /// <summary>
        /// 比较结果是否取反。
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool Inverted
        {
            get { return m_inverted; }
            set { m_inverted = value; }
        }

        /// <summary>
        /// 获取或设置规则名称，用于匹配管道类型、坡度。
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string RuleName
        {
            get { return m_ruleName; }
            set { m_ruleName = value; }
        }

        public bool IsMatch(Autodesk.Revit.DB.Element elem)
        {
            elem.AssertNotNull("elem");

            // Elements outside the regular MEP set count as matching and never reach the size
            // test, whatever Inverted says.
            if (!ElementPredicates.IsRegularMep(elem)) { return true; }
            var size = GetSize(elem as MEPCurve);

            // Millimetres are the unit when no rule is named or RuleManager returns none.
            var unitType = DisplayUnitType.DUT_MILLIMETERS;
            var rule = GetRule();
            if (rule != null)
            {
                unitType = rule.UnitType;
            }
            // Revit keeps lengths in feet internally, so with millimetres a Value of 100 becomes
            // about 0.328 before the comparison.
            var _Value = UnitUtils.ConvertToInternalUnits(Value, unitType);

            bool isMatch;
            switch (this.Evaluator)
            {
                case NumericEvaluator.Equals:
                    isMatch = size.AlmostEquals(_Value);
                    break;
                case NumericEvaluator.Greater:
                    isMatch = size.GreaterThan(_Value);
                    break;
                case NumericEvaluator.GreaterOrEqual:
                    // GreaterOrEqual and LessOrEqual are the negation of the strict tests, so the
                    // boundary case follows how those helpers treat near-equal values.
                    isMatch = !size.LessThan(_Value);
                    break;
                case NumericEvaluator.Less:
                    isMatch = size.LessThan(_Value);
                    break;
                case NumericEvaluator.LessOrEqual:
                    isMatch = !size.GreaterThan(_Value);
                    break;
                default:
                    // Reached for any evaluator value outside the five listed, such as an integer
                    // read back from serialization with no named member.
                    throw new InvalidOperationException();
            }
            // Example: Evaluator Greater, Value 100 mm, pipe diameter 80 mm; the comparison is
            // false, and with the default Inverted the method returns true.
            if (Inverted) { return !isMatch; }
            else { return isMatch; }
        }

        /// <summary>
        /// 获取管道的型号。
        /// </summary>
        /// <param name="mepElem"></param>
        /// <returns></returns>
        private double GetSize(MEPCurve mepElem)
        {
            mepElem.AssertNotNull("mepElem");
            double size = 0;
            if (mepElem is Duct || mepElem is CableTray)
            {
                // For a rectangular 400 by 250 duct the size is the 400 side; a round one uses its
                // diameter.
                size = mepElem.IsRound() ? mepElem.Diameter : Math.Max(mepElem.Width, mepElem.Height);
            }
            else if (mepElem is Pipe || mepElem is Conduit)
            {
                size = mepElem.Diameter;
            }
            else
            {
                // Other MEPCurve types get size 0, which is then compared like any other size.
                return 0;
            }
            return size;
        }

        public ICriterion Clone()
        {
            return new PipingCriterion(this);
        }

        #region ISerializable

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Only Evaluator and Value are written; after deserialization Inverted is true,
            // RuleName is null and the rule cache is empty.
            info.AddValue("Evaluator", Evaluator);
            info.AddValue("Value", Value);
        }

        protected PipingCriterion(SerializationInfo info, StreamingContext context)
        {
            m_inverted = true;

            Evaluator = (NumericEvaluator)info.GetInt32("Evaluator");
            Value     = info.GetInt32("Value");
        }

        #endregion
    }
}
