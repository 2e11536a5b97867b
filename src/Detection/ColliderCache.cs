/*
 * Caches colliders in two dictionaries. The first is keyed by element id and holds entries whose
 * link instance id equals InvalidElementId's integer value. The second is keyed by link instance
 * id and then by element id, and holds all other entries. Each element id maps to a list of
 * ColliderElem entries that differ by insulation, expansion and collider type, and lookups walk
 * that list with ColliderElem.IsMatch. GetIdToColliders and GetColliders resolve the list for an
 * instance and element, creating missing levels only when asked.
 */
using Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Wintellect.PowerCollections;
using Autodesk.Revit.DB;
using RevitCommon;

namespace Detection
{
    /// <summary>
    /// 碰撞器缓存器
    /// </summary>
    public class ColliderCache
    {
        // <实例id, <元素id, 碰撞器集合>>
        readonly IDictionary<int, IDictionary<int, IList<ColliderElem>>> instanceIdToColliders =
            new Dictionary<int, IDictionary<int, IList<ColliderElem>>>();

        // <元素id, 碰撞器集合>
        readonly IDictionary<int, IList<ColliderElem>> baseIdToColliders =
            new Dictionary<int, IList<ColliderElem>>();


        /// <summary>
        /// 清除所有缓存
        /// </summary>
        public void Clear()
        {
            baseIdToColliders.Clear();
            instanceIdToColliders.Clear();
        }

        /// <summary>
        /// 获取缓存中碰撞器的数量
        /// </summary>
        public int GetCount()
        {
            // Counts list entries at both levels; for example, one element with two colliders in
            // the flat dictionary plus one linked element with one collider gives 3.
            var baseColCount = baseIdToColliders.Sum(p => p.Value.Count);
            var instColCount = instanceIdToColliders.Sum(p => p.Value.Sum(k => k.Value.Count));
            return baseColCount + instColCount;
        }

        /// <summary>
        /// 判断是否包含了指定的碰撞器信息
        /// </summary>
        public bool Contains(ColliderInfo findInfo)
        {
            findInfo.AssertNotNull(nameof(findInfo));

            // The invalid id value selects baseIdToColliders and any other value goes through the
            // per-instance dictionary, repeating the lookup in GetColliders without ever creating
            // buckets.
            if (findInfo.LinkInstanceId == ElementId.InvalidElementId.IntegerValue) {
                if (!baseIdToColliders.TryGetValue(findInfo.ElementId, out var colliders))
                    return false;

                return colliders.Any(p => p.IsMatch(findInfo));
            } else {
                if (!instanceIdToColliders.TryGetValue(findInfo.LinkInstanceId, out var baseIdColliders))
                    return false;

                if (!baseIdColliders.TryGetValue(findInfo.ElementId, out var colliders))
                    return false;

                return colliders.Any(p => p.IsMatch(findInfo));
            }
        }
        
        /// <summary>
        /// 尝试获取碰撞器
        /// </summary>
        public bool TryGetCollider(ColliderInfo findInfo, out ICollider collider)
        {
            findInfo.AssertNotNull(nameof(findInfo));

            collider = null;
            var colliders = GetColliders(findInfo.LinkInstanceId, findInfo.ElementId, false);
            if (colliders == null)
                return false;

            // Returns the first matching entry in list order, so when several entries match a
            // broad find type, the result depends on the order they were added.
            foreach (var p in colliders) {
                if (p.IsMatch(findInfo)) {
                    collider = p.Collider;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 移除与指定实例相关的所有碰撞器
        /// </summary>
        public void RemoveInstanceColliders(int instanceId)
        {
            // Passing the invalid id value clears every element in baseIdToColliders rather than
            // removing an instance entry.
            if (instanceId == ElementId.InvalidElementId.IntegerValue) {
                baseIdToColliders.Clear();
            } else {
                instanceIdToColliders.Remove(instanceId);
            }
        }

        /// <summary>
        /// 移除给定图元的碰撞器
        /// </summary>
        public bool RemoveColliderByElement(ElemWrap elemWrap)
        {
            // The first half of the pair is used as the link instance id and the second as the
            // element id, the same reading ColliderElem applies to IdValuePair.
            var pair = elemWrap.IdValuePair;
            var baseId = pair.First;
            var elemId = pair.Second;

            var idToColliders = GetIdToColliders(baseId, false);
            if (idToColliders == null)
                return false;

            // Removes the whole list for the element, so every collider variant of it goes at
            // once; the instance dictionary is kept even if it ends up empty.
            return idToColliders.Remove(elemId);
        }

        /// <summary>
        /// 添加碰撞器到缓存
        /// </summary>
        public bool AddCollider(ColliderInfo colliderInfo, ICollider collider)
        {
            colliderInfo.AssertNotNull(nameof(colliderInfo));

            var colliders = GetColliders(colliderInfo.LinkInstanceId, colliderInfo.ElementId, true);

            foreach (var p in colliders) {
                // The new info serves as the find info, so an existing entry whose collider type
                // is contained in the new type's flags also counts as a duplicate, and the add is
                // refused with ArgumentException.
                if (p.IsMatch(colliderInfo)) {
                    throw new ArgumentException("碰撞器已经存在。");
                }
            }

            colliders.Add(ColliderElem.Create(colliderInfo, collider));

            return true;
        }

        /// <summary>
        /// 获取碰撞器
        /// </summary>
        IList<ColliderElem> GetColliders(int instanceId, int elementId, bool create)
        {
            var idToColliders = GetIdToColliders(instanceId, create);
            if (idToColliders == null)
                return null;

            // When the element is missing and create is false, TryGetValue has left colliders
            // null, and that null is what the caller gets.
            if (!idToColliders.TryGetValue(elementId, out var colliders)) {
                if (create) {
                    colliders = new List<ColliderElem>();
                    idToColliders[elementId] = colliders;
                    return colliders;
                }
            }

            return colliders;
        }

        /// <summary>
        /// 获取碰撞器
        /// </summary>
        IDictionary<int, IList<ColliderElem>> GetIdToColliders(int instanceId, bool create)
        {
            if (instanceId == ElementId.InvalidElementId.IntegerValue)
                return baseIdToColliders;

            if (!instanceIdToColliders.TryGetValue(instanceId, out var idToColliders)) {
                if (create) {
                    idToColliders = new Dictionary<int, IList<ColliderElem>>();
                    instanceIdToColliders.Add(instanceId, idToColliders);
                } else {
                    return null;
                }
            }

            return idToColliders;
        }


    }
}
