/*
 * Caches comparison results for pairs of link instances: each pair of instance ids maps to one
 * CheckedSet in a private dictionary. GetOrCreateCheckedCache adds a set the first time a pair is
 * asked for, and GetCheckedCache only looks one up. Lookups by a single instance id scan every key
 * and match it on either side. RemoveAllRelated takes elements out of the sets of their own
 * instance. RemoveInstanceCache and Clear drop whole sets.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using RevitCommon;
using Common;
using Common.Collections;

namespace Detection
{
    /// <summary>
    /// 检查之前比较过的缓存。
    /// </summary>
    public class CheckedCache
    {
        /// <summary>
        /// 缓存结果集。
        /// </summary>
        private readonly IDictionary<UnorderedIdPair, CheckedSet> _checkedSets;

        /// <summary>
        /// 获取两个构件之间已检查的比较缓存。
        /// </summary>
        /// <param name="instance1">The instance1.</param>
        /// <param name="instance2">The instance2.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CheckedSet? GetCheckedCache(LinkInstanceWrap? instance1, LinkInstanceWrap? instance2)
        {
            // Both ids go through the same conversion as in GetOrCreateCheckedCache, so the same
            // arguments always build the same key.
            var id1 = (instance1?.Id).GetIdValue();
            var id2 = (instance2?.Id).GetIdValue();
            var key = new UnorderedIdPair(id1, id2);

            // On a miss TryGetValue leaves cache at its default null, so a pair never created
            // gives null instead of throwing.
            _checkedSets.TryGetValue(key, out var cache);
            return cache;
        }

        /// <summary>
        /// 获取已经检查过的构件交集缓存。
        /// </summary>
        /// <param name="instance1">主模型。</param>
        /// <param name="instance2">待比较模型。</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CheckedSet GetOrCreateCheckedCache(LinkInstanceWrap? instance1, LinkInstanceWrap? instance2)
        {
            var id1 = (instance1?.Id).GetIdValue();
            var id2 = (instance2?.Id).GetIdValue();
            var key = new UnorderedIdPair(id1, id2);
            // Any new set is stored under the key before it is returned, so later calls with the
            // same pair get the same object, and changes the caller makes to it stay in the cache.
            if (!_checkedSets.TryGetValue(key, out var cache))
            {
                cache = new CheckedSet();
                // When both ids are equal, for example 5 and 5 for an instance compared with
                // itself, the new set is flagged before first use.
                if (key.First == key.Second)
                {
                    cache.RequireUnorderedIdPair = true;
                }

                _checkedSets[key] = cache;
            }

            return cache;
        }

        /// <summary>
        /// Gets the checked cache.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<CheckedSet> GetRelatedCheckedSets(LinkInstanceWrap? instance)
        {
            var instnaceId = (instance?.Id).GetIdValue();
            // Finds every pair holding this instance id by a linear scan of all keys.
            var idPairs = GetInstanceKeys(instnaceId);
            var cachedSets = new List<CheckedSet>();
            foreach (var pair in idPairs)
            {
                // Every key here was just read from the dictionary, so each lookup succeeds unless
                // the dictionary changed in between.
                if (_checkedSets.TryGetValue(pair, out var cachedSet))
                {
                    cachedSets.Add(cachedSet);
                }
            }

            return cachedSets;
        }

        /// <summary>
        /// Removes the related.
        /// </summary>
        /// <param name="elemCollection">The elem collection.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveAllRelated(ICollection<ElemWrap> elemCollection)
        {
            // The collection is asserted non-null before anything is enumerated.
            elemCollection.AssertNotNull(nameof(elemCollection));
            foreach (var elem in elemCollection)
            {
                var chechedetSets = GetRelatedCheckedSets(elem.LinkInstanceWrap);
                foreach (var item in chechedetSets)
                {
                    // An element of instance 7 is removed from the sets of pairs (7,3) and (7,7)
                    // but not from (3,4).
                    item.RemoveRelated(elem);
                }
            }
        }

        /// <summary>
        /// Gets the instance keys.
        /// </summary>
        /// <param name="instanceId">The instance identifier.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<UnorderedIdPair> GetInstanceKeys(int instanceId) => _checkedSets.Keys
            .Where(key => key.First == instanceId || key.Second == instanceId)
            .ToList();

        /// <summary>
        /// Gets the instance checked sets.
        /// </summary>
        /// <param name="instanceId">The instance identifier.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<CheckedSet> GetInstanceCheckedSets(int instanceId)
        {
            var idPairs = GetInstanceKeys(instanceId);
            // The indexer cannot miss here because the keys were taken from the dictionary just
            // before.
            return idPairs.Select(key => _checkedSets[key])
                .ToList();
        }

        /// <summary>
        /// Removes the cache.
        /// </summary>
        /// <param name="instanceId">The instance identifier.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveInstanceCache(int instanceId)
        {
            var idPairs = GetInstanceKeys(instanceId);
            // Removes whole pairs, including the pairs this instance shares with other instances.
            idPairs.ForEach(key => _checkedSets.Remove(key));
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            _checkedSets.Clear();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckedCache" /> class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CheckedCache()
        {
            _checkedSets = new Dictionary<UnorderedIdPair, CheckedSet>();
        }
    }
}
