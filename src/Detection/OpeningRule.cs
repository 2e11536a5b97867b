/*
 * Defines the opening detection rule: a rule that only holds OpeningRuleRecord entries and carries
 * a wall-opening orientation flag defaulting to true. Instances come from the Create and
 * CreateTempRule factories, from Clone, or from binary deserialization, which keeps the flag when
 * it was saved and otherwise falls back to true.
 */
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
    public sealed class OpeningRule : RuleBase, ISerializable {
        #region Fields
        /// <summary>
        /// Set to true by every constructor; the deserialization one then reads the saved value.
        /// </summary>
        private bool wallOp;
        #endregion

        #region Properties
        /// <summary>墙上开洞是否设置为竖向。</summary>
        public bool WallOpeningOrthogonal
        {
            get { return wallOp; }
            set { wallOp = value; }
        }

        /// <summary>
        /// Only CreateTempRule sets this; it is not copied by the clone constructor or written by
        /// GetObjectData, so clones and deserialized rules are never temporary.
        /// </summary>
        private bool isTemp;

        /// <summary>是否是临时规则，临时规则将用于聚合的中间结果</summary>
        [XmlIgnore]
        public bool IsTemp
        {
            get { return isTemp; }
            private set { isTemp = value; }
        }

        #endregion

        #region Constructors
        /// <summary>构造临时规则。</summary>
        public static OpeningRule CreateTempRule(String name = "")
        {
            // Same as Create, but the result is marked temporary.
            var rc = new OpeningRule(name);
            rc.IsTemp = true;

            return rc;
        }

        /// <summary>构造函数。</summary>
        /// <param name="name">名称。</param>
        public static OpeningRule Create(String name = "")
        {
            return new OpeningRule(name);
        }
        /// <summary>
        /// Private, so rules are built through the static factories; the rule type is fixed to
        /// Opening.
        /// </summary>
        private OpeningRule(String name) : base(name) {
            this.wallOp = true;
            this.RuleType = DetectType.Opening;
        }

        private OpeningRule(OpeningRule other, bool cloneId)
            : base(other, cloneId)
        {
            this.wallOp = true;
            // Copies the source's orientation flag; IsTemp is left false.
            this.WallOpeningOrthogonal = other.WallOpeningOrthogonal;
        }
        #endregion

        #region Methods
        /// <summary>添加规则条目。</summary>
        /// <param name="record">规则条目。</param>
        /// <returns>是否成功添加。</returns>
        public override bool Add(IRuleRecord record)
        {
            // Only OpeningRuleRecord entries are accepted; any other type, and null, throw
            // ArgumentException instead of returning false.
            if (record is OpeningRuleRecord) {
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
            // Same type check as Add, applied before the index is passed to the base insert.
            if (record is OpeningRuleRecord) {
                return base.Insert(index, record);
            }
            throw new ArgumentException("规则条目类型不正确。");
        }

        /// <summary>移除规则。</summary>
        /// <param name="record">规则条目。</param>
        /// <returns>是否成功移除。</returns>
        public override bool Remove(IRuleRecord record)
        {
            // Same type check as Add, so removing a record of another type throws rather than
            // returning false.
            if (record is OpeningRuleRecord) {
                return base.Remove(record);
            }
            throw new ArgumentException("规则条目类型不正确。");
        }

        /// <summary>克隆一个新的规则。</summary>
        /// <param name="cloneId">是否复刻ID。</param>
        /// <returns>克隆后的新规则。</returns>
        public override IRule Clone(bool cloneId)
        {
            return new OpeningRule(this, cloneId);
        }
        #endregion

        #region ISerializeble members
        /// <summary>序列化。</summary>
        /// <param name="info">序列化信息。</param>
        /// <param name="context">序列化上下文。</param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
            // Stored under the key "WallOpeningOrthogonal", which the serialization constructor
            // looks up through the same nameof.
            info.AddValue(nameof(WallOpeningOrthogonal), WallOpeningOrthogonal);
        }

        private OpeningRule(SerializationInfo info, StreamingContext context)
            : base(info, context) {
            // WallOpeningOrthogonal takes the default true when info does not hold it (older files).
            this.wallOp = true;
            // Scans the entries instead of calling a typed getter, because SerializationInfo
            // getters throw when the key is absent.
            foreach (var entry in info) if (entry.Name == nameof(WallOpeningOrthogonal)) this.wallOp = (bool)entry.Value;
            // The rule type is set to Opening after the base constructor has run.
            this.RuleType = DetectType.Opening;
        }
        #endregion
    }
}
