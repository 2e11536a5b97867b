/*
 * Abstract layer between ResultRecordBase and distance-type records such as CrossResultRecord. It
 * adds no state. Both constructors and GetObjectData pass straight through to ResultRecordBase,
 * which holds the two elements.
 */
using System;
using System.Runtime.Serialization;
using RevitCommon;

namespace Detection
{
    /// <summary>
    ///交叉检测结果的信息记录基类。
    /// </summary>
    [Serializable]
    public abstract class DistanceResultRecordBase : ResultRecordBase
    {
        #region Constructor

        /// <param name="elem1">第一个元素。</param>
        /// <param name="elem2">第二个元素。</param>
        protected DistanceResultRecordBase(ElemWrap elem1, ElemWrap elem2)
            : base(elem1, elem2)
        {
        }

        #endregion // Constructor
        #region Serialization

        #region Implementation of ISerializable

        /// <summary>
        /// 用序列化此实例所需的数据填充指定的
        /// <see cref="T:System.Runtime.Serialization.SerializationInfo"/>。
        /// </summary>
        /// <param name="info">
        ///该方法要填充的
        /// <see cref="T:System.Runtime.Serialization.SerializationInfo"/>。
        /// </param>
        /// <param name="context">此序列化的目标。</param>
        /// <exception cref="T:System.Security.SecurityException">
        /// 调用方没有所要求的权限。
        /// </exception>
        [System.Security.Permissions.SecurityPermission(
            System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)
        ]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // No fields of its own are written; everything comes from ResultRecordBase.
            base.GetObjectData(info, context);
        }

        #endregion // Implementation of ISerializable


        #region Serialization Constructor

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="info" >存储要填充的序列化对象数据。</param>
        /// <param name="context">此反序列化的源。</param>
        protected DistanceResultRecordBase(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }

        #endregion // Serialization Constructor

        #endregion // Serialization
    }
}
