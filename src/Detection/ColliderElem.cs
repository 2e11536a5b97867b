/*
 * Pairs an ICollider with the ColliderInfo describing it and decides whether an entry answers a
 * lookup. Create(ICollider) copies the ids, insulation, expansion and type out of the collider.
 * The two IsMatch overloads compare ids, insulation and expansion exactly, and compare the
 * collider type by flags.
 */
using Common;
using System.Linq;
using Wintellect.PowerCollections;
using Autodesk.Revit.DB;
using RevitCommon;

namespace Detection
{
    /// <summary>
    /// 碰撞器元素
    /// </summary>
    public sealed class ColliderElem
    {
        /// <summary>
        /// 碰撞器
        /// </summary>
        public ICollider Collider { get; set; }

        /// <summary>
        /// 碰撞器的信息
        /// </summary>
        public ColliderInfo ColliderInfo { get; set; }

        public static ColliderElem Create(ICollider collider)
        {
            collider.AssertNotNull(nameof(collider));

            // The info is a snapshot of value-type properties, so later changes to the collider's
            // properties are not reflected in it.
            var colliderInfo = new ColliderInfo() {
                LinkInstanceId = collider.ElemWrap.LinkInstanceIdValue,
                ElementId = collider.ElemWrap.IdValue,
                Insulation = collider.Insulation,
                Expand = collider.Expand,
                ColliderType = collider.ColliderType,
            };

            return new ColliderElem(colliderInfo, collider);
        }

        public static ColliderElem Create(ColliderInfo colliderInfo, ICollider collider)
        {
            return new ColliderElem(colliderInfo, collider);
        }

        public ColliderElem(ColliderInfo colliderInfo, ICollider collider)
        {
            colliderInfo.AssertNotNull(nameof(colliderInfo));

            ColliderInfo = colliderInfo;
            this.Collider = collider;
        }

        /// <summary>
        /// 判断碰撞器是否和指定的查找条件匹配
        /// </summary>
        public bool IsMatch(ColliderInfo findInfo)
        {
            findInfo.AssertNotNull(nameof(findInfo));

            if (this.ColliderInfo.LinkInstanceId != findInfo.LinkInstanceId)
                return false;

            if (this.ColliderInfo.ElementId != findInfo.ElementId) 
                return false;

            if (this.ColliderInfo.Insulation != findInfo.Insulation)
                return false;

            // Expand is compared with exact double equality, so values such as 0.1 and 0.1000001
            // are treated as different colliders.
            if (this.ColliderInfo.Expand != findInfo.Expand)
                return false;

            // The find type must contain every flag of the stored type: a lookup for A | B matches
            // a stored A, but a lookup for A does not match a stored A | B.
            if (!findInfo.ColliderType.HasFlag(this.ColliderInfo.ColliderType))
                return false;

            return true;
        }

        /// <summary>
        /// 判断碰撞器是否和指定的碰撞器匹配
        /// </summary>
        public bool IsMatch(ICollider collider)
        {
            collider.AssertNotNull(nameof(collider));

            var pair = collider.ElemWrap.IdValuePair;
            if (this.ColliderInfo.LinkInstanceId != pair.First)
                return false;

            if (this.ColliderInfo.ElementId != pair.Second)
                return false;

            if (this.ColliderInfo.Insulation != collider.Insulation)
                return false;

            if (this.ColliderInfo.Expand != collider.Expand)
                return false;

            // Here the direction is reversed: the stored type must contain every flag of the given
            // collider's type.
            if (!this.ColliderInfo.ColliderType.HasFlag(collider.ColliderType))
                return false;

            return true;
        }
    }
}
