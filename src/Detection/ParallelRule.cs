using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Collections.Generic;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using System;

namespace Detection {
    /// <summary>类型规则。</summary>
    [Serializable]
    [XmlRoot]
    public sealed class ParallelRule : RuleBase, ISerializable {
        #region Constructors
        /// <summary>构造函数。</summary>
        /// <param name="name">名称。</param>
        public ParallelRule(String name) : base(name) {
            // The rule type is fixed to Parallel. The clone constructor inherits it through the
            // base class; the deserialization constructor sets it again (it is not stored).
            this.RuleType = DetectType.Parallel;
        }

        private ParallelRule(ParallelRule other, bool cloneId)
            : base(other, cloneId) { }
        #endregion

        #region Methods
        /// <summary>添加规则条目。</summary>
        /// <param name="record">规则条目。</param>
        /// <returns>是否成功添加。</returns>
        public override bool Add(IRuleRecord record)
        {
            // Only ParallelRuleRecord is accepted. Any other record type throws instead of
            // returning false.
            if (record is ParallelRuleRecord) {
                return base.Add(record);
            }
            throw new ArgumentException("规则条目类型不正确。");
        }

        /// <summary>插入规则条目。</summary>
        /// <param name="index">插入位置的索引。</param>
        /// <param name="record">规则条目。</param>
        /// <returns>是否成功添加。</returns>
        public override bool Insert(int index, IRuleRecord record)
        {
            if (record is ParallelRuleRecord) {
                return base.Insert(index, record);
            }
            throw new ArgumentException("规则条目类型不正确。");
        }

        /// <summary>移除规则。</summary>
        /// <param name="record">规则条目。</param>
        /// <returns>是否成功移除。</returns>
        public override bool Remove(IRuleRecord record)
        {
            if (record is ParallelRuleRecord) {
                return base.Remove(record);
            }
            throw new ArgumentException("规则条目类型不正确。");
        }

        /// <summary>克隆一个新的规则。</summary>
        /// <param name="cloneId">是否复刻ID。</param>
        /// <returns>克隆后的新规则。</returns>
        public override IRule Clone(bool cloneId)
        {
            // cloneId decides whether the copy keeps the source's id. The base constructor handles
            // it.
            return new ParallelRule(this, cloneId);
        }
        #endregion

        #region ISerializeble members
        /// <summary>序列化。</summary>
        /// <param name="info">序列化信息。</param>
        /// <param name="context">序列化上下文。</param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            // This rule adds no state of its own, so the base class writes all of the data.
            base.GetObjectData(info, context);
        }

        private ParallelRule(SerializationInfo info, StreamingContext context)
            : base(info, context) { this.RuleType = DetectType.Parallel; }
        #endregion
    }
}
