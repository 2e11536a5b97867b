/*
 * Defines a collision detection rule that holds only CollisionRuleRecord entries. Add, Insert and
 * Remove check each record's type before handing it to RuleBase, and cloning and serialization add
 * no state beyond what RuleBase keeps.
 */
using System;
using System.Xml.Serialization;
using System.Security.Permissions;

using Autodesk.Revit.DB;

using RevitCommon;
using Common;
using System.Runtime.Serialization;

namespace Detection
{
    /// <summary>
    /// 碰撞检测定义。
    /// </summary>
    [Serializable]
    [XmlRoot]   // 定义根元素名称
    public sealed class CollisionRule : RuleBase
    {
        /// <summary>
        /// 构造一个实例。
        /// </summary>
        /// <param name="name"></param>
        public CollisionRule(string name)
            : base(name)
        {
            // The public constructor sets the rule type to Collision; the copy constructor leaves
            // that to RuleBase.
            base.RuleType = DetectType.Collision;
        }

        private CollisionRule(CollisionRule other, bool cloneId)
            : base(other, cloneId)
        {
        }

        #region Add/Remove

        public override bool Add(IRuleRecord record)
        {
            // The is test is false for null as well, so a null record raises ArgumentException
            // instead of reaching the base.
            if (record is CollisionRuleRecord)
            {
                return base.Add(record);
            }
            else
            {
                throw new ArgumentException("规则条目类型不正确。");
            }
        }

        /// <summary>
        /// Same type rule as Add; the index is passed to RuleBase unchanged.
        /// </summary>
        public override bool Insert(int index, IRuleRecord record)
        {
            if (record is CollisionRuleRecord)
            {
                return base.Insert(index, record);
            }
            else
            {
                throw new ArgumentException("规则条目类型不正确。");
            }
        }

        /// <summary>
        /// Remove also demands a CollisionRuleRecord, so asking to remove a record of another type
        /// throws instead of returning false.
        /// </summary>
        public override bool Remove(IRuleRecord record)
        {
            if (record is CollisionRuleRecord)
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
            // cloneId is forwarded to the RuleBase copy constructor together with this rule.
            return new CollisionRule(this, cloneId);
        }

        #region ISerializable
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        private CollisionRule(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
    }
}
