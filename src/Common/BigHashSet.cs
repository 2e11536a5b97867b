using System;
using System.Linq;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Common {
    /// <summary>
    /// 大存储量的 HashSet 集合。
    /// </summary>
    /// <typeparam name="T">类型参数。</typeparam>
    public class BigHashSet<T> {
        /// <summary>
        /// HashSet集合中的元素超过int.MaxValue会报 OutOfMemory。
        /// 因此这里用集合中再包含一个集合的方式解决。
        /// </summary>
        private readonly List<HashSet<T>> hashSets = new List<HashSet<T>> { new HashSet<T>() };

        /// <summary>
        /// 获取装载 HashSet 的 List。
        /// </summary>
        [NotNull]
        private List<HashSet<T>> HashSets {
            get { return hashSets; }
        }

        /// <summary>
        /// 指定的元素是否在 HashSet Set 中。
        /// </summary>
        /// <param name="key">指定的元素。</param>
        /// <returns>指定的元素是否在 HashSet Set 中。</returns>
        public virtual bool Contains(T key) {
            return HashSets.Any(a => a.Contains(key));
        }

        /// <summary>
        /// 将元素添加到 HashSet Set 中。
        /// </summary>
        /// <param name="key">元素。</param>
        /// <returns>若元素被添加则 true；若元素已在 HashSet Set 中则返回 false。</returns>
        public virtual bool Add(T key) {
            // Only the last set accepts new items, so a key held by an earlier set is rejected by
            // the loop below.
            int count = HashSets.Count;
            //对所有HashSet进入Contains判断，如果在所有HashSet中都不存在该新建的元素才进入添加步骤。
            for (int i = 0; i < count - 1; i++) {
                // The last set is not checked here because current.Add returns false for a
                // duplicate anyway.
                var hashSet = HashSets[i];
                if (hashSet.Contains(key)) {
                    return false;
                }
            }
            //如果最后一个HashSet被添加满，则新建一个集合来接收。
            var current = HashSets[count - 1];
            try {
                return current.Add(key);
            }
            catch (OutOfMemoryException) {
                // When the last set cannot grow, a fresh set becomes the new last set. The earlier
                // sets stay read-only for adds.
                Logger.Info("当前 Set 已满，数量：{0}，再添加一个 Set。", current.Count);
                var set = new HashSet<T>();
                HashSets.Add(set);
                return set.Add(key);
            }
        }

        /// <summary>
        /// 从 BigHashSet Set 中移除指定元素的第一个匹配项。
        /// </summary>
        /// <param name="key">要移除的元素。</param>
        /// <returns>若成功找到并移除该元素，则为 true；否则为 false。 如果在 BigHashSet Set 中没有找到 key，该方法也会返回 false。</returns>
        public virtual bool Remove(T key) {
            // A key lives in at most one set, so stopping at the first successful remove is
            // enough.
            return HashSets.Any(a => a.Remove(key));
        }

        /// <summary>
        /// 从 BigHashSet Set 中移除所有与指定的谓词所定义的条件相匹配的元素。
        /// </summary>
        /// <param name="match">指定元素与要移除的元素之间匹配的条件。</param>
        /// <returns>从 HashSetSet 中移除的元素数。</returns>
        public int RemoveWhere(Predicate<T> match) {
            // The call runs over every set and sums the counts, so it removes matches from all of
            // them.
            return HashSets.Sum(a => a.RemoveWhere(match));
        }

        /// <summary>
        /// 从 HashSet Set 中移除所有元素。
        /// </summary>
        public void Clear() {
            foreach (var hashSet in HashSets) {
                hashSet.Clear();
            }
            this.HashSets.Clear();
            // One empty set is always kept, because Add indexes the last set and needs at least
            // one.
            this.HashSets.Add(new HashSet<T>());
        }
    }
}
