/*
 * Defines a cross detection rule that accepts only CrossRuleRecord entries. It mirrors the
 * collision rule: Add, Insert and Remove check the record type before RuleBase takes over, and the
 * rule type is set to Cross on the public and deserialization construction paths.
 */
using System;
using System.Security.Permissions;
using System.Xml.Serialization;

using Autodesk.Revit.DB;

using Common;
using RevitCommon;
using System.Runtime.Serialization;

namespace Detection
{
    /// <summary>
    /// 交叉检测定义。
    /// </summary>
    [Serializable]
    [XmlRoot]   // 定义根元素名称
    public sealed class CrossRule : RuleBase
    {
        /// <summary>
        /// 构造一个实例。
        /// </summary>
        /// <param name="name"></param>
        public CrossRule(string name)
            : base(name)
        {
            // RuleType is set here and in the deserialization constructor (it is not stored); the
            // clone path relies on the base.
            base.RuleType = DetectType.Cross;
        }

        private CrossRule(CrossRule other, bool cloneId)
            : base(other, cloneId)
        {
        }

        #region Add/Remove

        public override bool Add(IRuleRecord record)
        {
            // A record of any other type, or null, fails this test and raises ArgumentException.
            if (record is CrossRuleRecord)
            {
                return base.Add(record);
            }
            else
            {
                throw new ArgumentException("规则条目类型不正确。");
            }
        }

        public override bool Insert(int index, IRuleRecord record)
        {
            // Same type rule as Add; the index goes to RuleBase unchanged.
            if (record is CrossRuleRecord)
            {
                return base.Insert(index, record);
            }
            else
            {
                throw new ArgumentException("规则条目类型不正确。");
            }
        }

        public override bool Remove(IRuleRecord record)
        {
            // Remove throws for a wrong record type instead of returning false.
            if (record is CrossRuleRecord)
            {
                return base.Remove(record);
            }
            else
            {
                throw new ArgumentException("规则条目类型不正确。");
            }
        }
        #endregion

        public override IRule Clone(bool cloneId)
        {
            // cloneId is handed to the base copy constructor along with this rule.
            return new CrossRule(this, cloneId);
        }

        #region ISerializable

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
        {
            // No extra data is written, so restoring needs only the base state.
            base.GetObjectData(info, context);
        }

        private CrossRule(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            base.RuleType = DetectType.Cross;
        }

        #endregion
    }
}
