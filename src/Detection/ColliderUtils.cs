/*
 * Builds an ISection for a collider's cross-section. The size comes from the concrete collider
 * type, the placement from its base line, and the top direction from its ElemWrap.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Common;
using RevitCommon;

namespace Detection
{
    /// <summary>
    /// 碰撞器工具集。
    /// </summary>
    public class ColliderUtils
    {
        /// <summary>
        /// 获取表示碰撞器截面的抽象截面类。
        /// </summary>
        /// <param name="collider">要获取抽象截面类的碰撞器。</param>
        /// <returns>碰撞器的抽象截面类。</returns>
        [MethodImpl(MethodImplOptions.NoInlining), DebuggerNonUserCode(), DebuggerStepThrough()]
        public static ISection GetSection(ICollider collider)
        {
            // Both the collider and its ElemWrap must be present, since the top direction is read
            // from ElemWrap further down.
            collider.AssertNotNull("collider");
            collider.ElemWrap.AssertNotNull("ElemWrap");
            ISection secion;
            // A round section takes one diameter, while rectangular and oval sections take width
            // and height; LineCollider and any other type throw NotSupportedException.
            switch (collider)
            {
                case RoundObbCollider roundObb:
                    secion = new RoundSection(roundObb.Diameter);
                    break;
                case RectObbCollider rectObb:
                    secion = new RectSection(rectObb.Width, rectObb.Height);
                    break;
                case OvalObbCollider ovalObb:
                    secion = new OvalSection(ovalObb.Width, ovalObb.Height);
                    break;
                default:
                    throw new NotSupportedException("不支持的碰撞器类型。");
            }
            secion.TopDirection = collider.ElemWrap.GetSelfDirection(RevitOrient.Top);
            // The section sits at the base line's origin, and its normal points along the line's
            // direction.
            secion.Center = collider.BaseLine.Origin;
            secion.NormalDirection = collider.BaseLine.Direction;
            return secion;
        }
    }
}
