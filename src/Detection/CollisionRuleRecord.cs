/*
 * Represents one entry of a collision rule, with its two sides held in the Kind1 and Kind2 members
 * of RuleRecordBase. Most behaviour lives in the base; this type adds a factory for a record with
 * two empty groups, a type check when copying settings, and typed versions of splitting, cloning
 * and serialization.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;

using Autodesk.Revit.DB;

using Common;
using RevitCommon;
using System.Runtime.Serialization;

namespace Detection
{
    /// <summary>
    /// 碰撞检测规则条目。
    /// </summary>
    [Serializable]
    public sealed class CollisionRuleRecord : RuleRecordBase
    {
        /// <summary>
        /// 创建一条空记录。
        /// </summary>
        /// <returns></returns>
        public static CollisionRuleRecord CreateEmptyRecord()
        {
            // Unlike the parameterless constructor, this fills both sides with new empty KindGroup
            // objects, so callers can add kinds at once.
            return new CollisionRuleRecord()
            {
                Kind1 = new KindGroup(),
                Kind2 = new KindGroup()
            };
        }

        /// <summary>
        /// 构建一条新规则，其内容为空。
        /// </summary>
        public CollisionRuleRecord()
        {
        }

        /// <summary>
        /// 构建一条新规则，其内容从另外一个规则复制而来。
        /// </summary>
        /// <param name="other"></param>
        /// <param name="cloneId"></param>
        private CollisionRuleRecord(CollisionRuleRecord other, bool cloneId)
            : base(other, cloneId)
        {
        }

        /// <summary>
        /// Copies the record's settings other than its kinds, and accepts only another
        /// CollisionRuleRecord.
        /// </summary>
        public override void CopyWithoutKinds(IRuleRecord other)
        {
            var record = other as CollisionRuleRecord;
            if (record == null)
            {
                // A null argument also fails the as cast and lands here.
                throw new InvalidCastException("other");
            }
            base.CopyWithoutKinds(record);
        }

        /// <summary>
        /// 获取条目。
        /// </summary>
        /// <returns></returns>
        public override IList<IRuleRecord> GetGranuleRecords()
        {
            // Delegates to the generic base helper with CollisionRuleRecord as the type argument.
            return GetGranuleRecords<CollisionRuleRecord>(this);
        }

        #region 克隆
        public override IRuleRecord Clone(bool cloneId)
        {
            // cloneId is passed to the base copy constructor along with this record.
            return new CollisionRuleRecord(this, cloneId);
        }
        #endregion

        #region ISerializable
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
        {
            // Adds no fields beyond the base, so the deserialization constructor below only calls
            // the base one.
            base.GetObjectData(info, context);
        }

        private CollisionRuleRecord(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion

    }
}
