/*
 * Adds a numeric comparison operator to a value criterion. The copy constructor copies it, and it
 * is saved alongside the base class data. Concrete types such as IntegerCriterion use it to decide
 * how a parameter value is compared.
 */
using Common;
using RevitCommon;
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Detection
{
    /// <summary>
    /// 包含数值内容的过滤器。
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(IntegerCriterion))]
    public abstract class NumericValueCriterion : ValueCriterion, ISerializable
    {
        private NumericEvaluator evaluator;

        protected NumericValueCriterion()
        {
        }

        /// <summary>
        /// 初始化过滤器实例。
        /// </summary>
        /// <param name="other">参考对象。</param>
        protected NumericValueCriterion(NumericValueCriterion other)
            : base(other)
        {
            other.AssertNotNull(nameof(other));
            // Only the operator is copied here; the remaining state comes from the ValueCriterion
            // copy constructor.
            this.Evaluator = other.Evaluator;
        }

        /// <summary>
        /// 获取或设置参数比较方法。
        /// </summary>
        public NumericEvaluator Evaluator
        {
            get => evaluator;
            set => evaluator = value;
        }

        #region 实现序列化

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Written as the enum value and read back below as its underlying integer, then cast.
            // The key "Evaluator" must match on both sides.
            info.AddValue("Evaluator", this.Evaluator);
        }

        protected NumericValueCriterion(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.Evaluator = (NumericEvaluator)info.GetInt32("Evaluator");
        }

        #endregion
    }
}
