using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;
using Facilities.Upgrade;
using RevitCommon;
// ReSharper disable InconsistentNaming

namespace Detection
{
    /// <summary>
    /// 全局的 <see cref="OpeningCache"/> 管理器类。
    /// </summary>
    public static class OpeningManager
    {
        /// <summary>
        /// Key 是文档的 Guid 。
        /// </summary>
        /// <remarks>
        /// 以文档 Guid 为 Key 而不是文档本身，是为了处理可能的文档变化。
        /// </remarks>
        private static readonly Dictionary<Guid, OpeningCache> cacheDic;

        /// <summary>
        /// 根据文档创建出 <see cref="OpeningCache"/> 。
        /// </summary>
        /// <param name="doc">项目文档。</param>
        /// <returns>这个文档中的所有孔洞。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static OpeningCache CreateCache(Document doc)
        {
            // A null document is rejected here, before any Revit call can touch it.
            doc.AssertNotNull(nameof(doc));

            // The cache is returned without being registered in the dictionary; only
            // GetOrCreateCache stores it.
            var cache = new OpeningCache(doc);

            // 收集孔洞表
            var openings = GetAllOpenings(doc);

            // Instances for which CreateOpeningBody returns null are skipped, so the cache may
            // hold fewer bodies than the list of openings.
            openings.ForEach(o =>
            {
                var b = OpeningBody.CreateOpeningBody(o);
                if (b != null)
                {
                    cache.Add(b);
                }
            });

            return cache;
        }

        /// <summary>
        /// 获取文档中的所有孔洞。
        /// </summary>
        /// <param name="doc">项目文档。</param>
        /// <returns>文档中的所有孔洞。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<FamilyInstance> GetAllOpenings(Document doc)
        {
            return UpgradeOpening.GetAllOpenings(doc);
        }

        /// <summary>
        /// 获取与指定文档对应的 <see cref="OpeningCache"/> ，如果没有则返回 null。
        /// </summary>
        /// <param name="doc">项目文档。</param>
        /// <returns>文档对应的 <see cref="OpeningCache"/> ，如果没有则返回 null。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static OpeningCache GetCache(Document doc)
        {
            doc.AssertNotNull(nameof(doc));

            // A document with no Guid cannot have a cache, so null is returned instead of throwing
            // as the other lookups do.
            var hasGuid = DocInfoManager.TryGetGuid(doc, out var docGuid);
            if (!hasGuid)
            {
                return null;
            }

            cacheDic.TryGetValue(docGuid, out var cache);
            return cache;
        }

        /// <summary>
        /// 获取与文档对应的 <see cref="OpeningCache"/> ，如果没有则新建一个 <see cref="OpeningCache"/> 。
        /// </summary>
        /// <param name="doc">项目文档。</param>
        /// <returns>文档对应的 <see cref="OpeningCache"/> 。</returns>
        /// <exception cref="DocumentHasNoGuidException">项目没有 Guid 。</exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static OpeningCache GetOrCreateCache(Document doc)
        {
            doc.AssertNotNull(nameof(doc));

            var hasGuid = DocInfoManager.TryGetGuid(doc, out var docGuid);
            if (!hasGuid)
            {
                // Unlike GetCache, a missing Guid here is an error, because a new cache could
                // never be looked up again.
                throw new DocumentHasNoGuidException("文档没有 Guid");
            }

            var hasCache = cacheDic.TryGetValue(docGuid, out var cache);

            if (hasCache)
            {
                return cache;
            }

            // The cache is built from a full scan only on the first request for this Guid; later
            // calls reuse it until RemoveCache or Clear.
            cache = CreateCache(doc);
            cacheDic.Add(docGuid, cache);

            return cache;
        }

        /// <summary>
        /// 获取与 Doc Guid 对应的 <see cref="OpeningCache"/>  ，如没有则返回 null。
        /// </summary>
        /// <param name="docGuid">项目 Guid 。</param>
        /// <returns>文档对应的 <see cref="OpeningCache"/>  ，如没有则返回 null。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static OpeningCache GetCache(Guid docGuid)
        {
            // Guid.Empty is rejected, so no cache can be looked up under the empty key.
            docGuid.AssertNotEmpty(nameof(docGuid));

            cacheDic.TryGetValue(docGuid, out var cache);
            return cache;
        }

        /// <summary>
        /// 移除文档对应的 <see cref="OpeningCache"/> 。
        /// </summary>
        /// <param name="doc">项目文档。</param>
        /// <returns>是否移除成功</returns>
        /// <exception cref="DocumentHasNoGuidException">项目没有 Guid 。</exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool RemoveCache(Document doc)
        {
            doc.AssertNotNull(nameof(doc));

            var hasGuid = DocInfoManager.TryGetGuid(doc, out var docGuid);
            if (!hasGuid)
            {
                throw new DocumentHasNoGuidException("文档没有 Guid");
            }

            // Returns false when no cache was stored for this Guid; nothing is thrown in that
            // case.
            return cacheDic.Remove(docGuid);
        }

        /// <summary>
        /// 清空文档状态。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Clear()
        {
            // Drops the caches of every document, not just one; they are rebuilt by the next
            // GetOrCreateCache call.
            cacheDic.Clear();
        }

        static OpeningManager()
        {
            cacheDic = new Dictionary<Guid, OpeningCache>();
        }
    }
}
