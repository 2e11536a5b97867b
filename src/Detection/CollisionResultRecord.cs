/*
 * Records one collision between two wrapped elements and works out, on demand, where they overlap.
 * CalculatePosition builds a union solid for each element, intersects the two, and stores the
 * centroid of the intersection in Position. Once Position is set it is reused, unless realTime
 * forces a recomputation. Serialization adds nothing beyond what ResultRecordBase writes.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Autodesk.Revit.DB;
using RevitCommon;

namespace Detection
{
    /// <summary>
    /// 碰撞检测结果。
    /// </summary>
    [Serializable]
    public class CollisionResultRecord : ResultRecordBase
    {
        #region Properties

        /// <summary>
        /// 碰撞部分的位置。
        /// </summary>
        public XYZ Position { get; set; }

        #endregion // Properties

        #region Constructor

        /// <param name="elem1">第一个元素。</param>
        /// <param name="elem2">第二个元素。</param>
        public CollisionResultRecord(ElemWrap elem1, ElemWrap elem2)
            : base(elem1, elem2)
        {
        }

        #endregion // Constructor

        #region Methods

        /// <summary>
        /// 计算两个碰撞的位置。
        /// 通过计算两个元素的公共部分的质心。
        /// </summary>
        /// <param name="realTime">
        /// 计算时是否强制更新元素的边界框及视图的旋转变换。
        /// 因比较耗时，默认为<see langword="false"/>。
        /// </param>
        /// <remarks>
        /// 必须在<see cref="ResultBase.Doc"/>
        /// 对应的线程中调用。
        /// </remarks>
        public void CalculatePosition(bool realTime = false)
        {
            // 未强制更新且已经计算过了
            if (!realTime && Position != null)
            {
                // A cached position is kept when no refresh is requested. This makes repeated
                // calls from CollisionResult.CalculatePosition cheap.
                return;
            }

            // realTime is passed through, so a forced refresh also rebuilds each element's solid
            // instead of reusing an earlier one.
            var unionSolid1 = ElemWrap1.GetUnionSolid(realTime);
            var unionSolid2 = ElemWrap2.GetUnionSolid(realTime);

            // NULL == (a ?? b)
            if (null == (unionSolid1 ?? unionSolid2))
            {
                // (a ?? b) is null only when both are null, so the method returns here only when
                // neither element yields a solid.
                return;
            }

            var intersection =
                SolidUtilities.Intersect(unionSolid1, unionSolid2);
            // When the solids do not intersect, Position keeps its previous value. On a first call
            // that value is null, so a later call will try the computation again.
            if (intersection != null)
            {
                Position = intersection.ComputeCentroid();
            }
        }

        #endregion // Methods

        #region Serialization

        #region Implementation of ISerializable

        /// <summary>
        /// 用序列化此实例所需的数据填充指定的
        /// <see cref="SerializationInfo"/>。
        /// </summary>
        /// <param name="info">该方法要填充的对象数据。</param>
        /// <param name="context">此序列化的目标。</param>
        /// <exception cref="System.Security.SecurityException">
        /// 调用方没有所要求的权限。
        /// </exception>
        [System.Security.Permissions.SecurityPermission(
            System.Security.Permissions.SecurityAction.Demand,
            SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info,
            StreamingContext context)
        {
            // No fields of its own; the base class writes the two elements.
            base.GetObjectData(info, context);
        }

        #endregion // Implementation of ISerializable

        #region Serialization Constructor

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="info">存储要填充的序列化对象数据。</param>
        /// <param name="context">此反序列化的源。</param>
        protected CollisionResultRecord(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }

        #endregion // Serialization Constructor

        #endregion // Serialization
    }
}
