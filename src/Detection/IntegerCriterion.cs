/*
 * Matches an element by reading one built-in integer parameter from it and comparing that value
 * with a stored integer, using the inherited comparison operator. The parameter id comes from the
 * base class. The copy constructor copies Value, and the base constructors copy the parameter and
 * operator. Serialization adds Value on top of what the base classes store.
 */
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Detection
{
    /// <summary>
    /// 表示一个整数参数的条件。
    /// </summary>
    /// <remarks>
    /// 此实例用于过滤采用整数存储的值，如器件的分类、参数的项目类型、族类型等，不支持对实例变量的过滤。
    /// </remarks>
    [Serializable]
    public class IntegerCriterion : NumericValueCriterion, ISerializable
    {
        private int intValue;

        protected IntegerCriterion()
        {
        }

        protected IntegerCriterion(IntegerCriterion other)
            : base(other)
        {
            other.AssertNotNull(nameof(other));
            this.Value = other.Value;
        }

        /// <summary>
        /// 获取或设置参数内容的值。
        /// </summary>
        public int Value
        {
            get => intValue;
            set => intValue = value;
        }

        public override ICriterion Clone()
        {
            return new IntegerCriterion(this);
        }

        /// <summary>
        /// 判断指定元素是否满足此过滤器设置的规则。
        /// </summary>
        /// <param name="elem">构件元素。</param>
        public override bool IsMatch(Element elem)
        {
            // Parameter from the base class is cast to a BuiltInParameter id, so it must hold one
            // of that enum's values.
            BuiltInParameter buitInParam = (BuiltInParameter)Parameter;
            var param = elem.get_Parameter(buitInParam);
            if (param == null)
            {
                // An element that lacks the parameter never matches, whatever the operator, so
                // even a Less test fails on it.
                return false;
            }
            int paramValue = param.AsInteger();
            // The element's value is the left operand. With Value 10 and Greater, a parameter of
            // 12 matches and a parameter of 10 does not.
            switch (Evaluator)
            {
                case NumericEvaluator.Equals:
                    return paramValue == Value;
                case NumericEvaluator.Greater:
                    return paramValue > Value;
                case NumericEvaluator.GreaterOrEqual:
                    return paramValue >= Value;
                case NumericEvaluator.Less:
                    return paramValue < Value;
                case NumericEvaluator.LessOrEqual:
                    return paramValue <= Value;
                default:
                    // Any evaluator value not listed here throws instead of returning false.
                    throw new InvalidOperationException();
            }
        }

        #region 实现序列化

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Value", Value);
        }

        protected IntegerCriterion(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.Value = info.GetInt32("Value");
        }

        #endregion
    }
}
