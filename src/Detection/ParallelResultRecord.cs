/*
 * Parallel conflict record that adds no state to its distance-record base; its serialization
 * members only forward to the base.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Detection
{
    /// <summary>
    /// 简单平行冲突记录。
    /// </summary>
    [Serializable]
    public class ParallelResultRecord : DistanceResultRecordBase
    {
        public ParallelResultRecord(RevitCommon.ElemWrap elem1, RevitCommon.ElemWrap elem2) : base(elem1, elem2)
        {
        }

        #region 序列化

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Needed to deserialize an ISerializable type; it restores only what the base stored.
        /// </summary>
        protected ParallelResultRecord(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion

    }
}
