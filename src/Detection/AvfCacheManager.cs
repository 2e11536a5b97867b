/*
 * Keeps process-wide registries of per-document caches, keyed by document Guid, with at most one
 * AvfLocateCache and one AvfDetectCache per document. Every public method reaches the two static
 * dictionaries through the private accessor methods, so all callers share the same state. Lookups
 * return null when a document has no entry. The GetOrCreate methods add an entry on first use,
 * while CreateAvfDetectCache throws if one already exists. Entries stay until they are removed one
 * by one or cleared.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Common;

namespace Detection
{
	/// <summary/>
	public static class AvfCacheManager
	{
        private static readonly IDictionary<Guid, AvfLocateCache> locateCacheDict = new Dictionary<Guid, AvfLocateCache>();
        private static readonly IDictionary<Guid, AvfDetectCache> detectCacheDict = new Dictionary<Guid, AvfDetectCache>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IDictionary<Guid, AvfLocateCache> LocateCacheDict()
	    {
	        return locateCacheDict;
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
        private static IDictionary<Guid, AvfDetectCache> DetectCacheDict()
	    {
	        return detectCacheDict;
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
        public static AvfLocateCache GetAvfLocateCache(Guid docGuid)
		{
			docGuid.AssertNotEmpty("docGuid");

            AvfLocateCache result;
            // TryGetValue leaves result at its default, so a document with no locate cache yields
            // null rather than an exception.
            LocateCacheDict().TryGetValue(docGuid, out result);

			return result;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AvfDetectCache GetAvfDetectCache(Guid docGuid)
        {
            docGuid.AssertNotEmpty("docGuid");

            AvfDetectCache result;
            DetectCacheDict().TryGetValue(docGuid, out result);

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ICollection<AvfDetectCache> GetAllDetectCaches()
        {
            // Returns the dictionary's live value collection, not a copy: it reflects later
            // additions and removals, and enumerating it while a create or remove call changes the
            // dictionary throws InvalidOperationException.
            return DetectCacheDict().Values;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AvfLocateCache GetOrCreateAvfLocateCache(Guid docGuid)
		{
			docGuid.AssertNotEmpty("docGuid");

            AvfLocateCache locateCache;
            // A second call with the same Guid returns the same instance, so whatever was put into
            // the cache on the first call is still there.
            if (!LocateCacheDict().TryGetValue(docGuid, out locateCache))
            {
                locateCache = new AvfLocateCache();
                LocateCacheDict().Add(docGuid, locateCache);
            }

		    return locateCache;
		}

	    [MethodImpl(MethodImplOptions.NoInlining)]
        public static AvfDetectCache CreateAvfDetectCache(Guid docGuid)
        {
            docGuid.AssertNotEmpty("docGuid");

            // Unlike GetOrCreateAvfDetectCache, an existing entry is an error here: a second
            // create for the same document throws ArgumentException instead of returning or
            // replacing the cache.
            if (DetectCacheDict().ContainsKey(docGuid))
            {
                throw new ArgumentException("文档的分析高亮缓存已存在。");
            }

            var detectCache = new AvfDetectCache();
            DetectCacheDict().Add(docGuid, detectCache);

            return detectCache;
        }

	    [MethodImpl(MethodImplOptions.NoInlining)]
        public static AvfDetectCache GetOrCreateAvfDetectCache(Guid docGuid)
        {
            docGuid.AssertNotEmpty("docGuid");

            AvfDetectCache detectCache;
            if (!DetectCacheDict().TryGetValue(docGuid, out detectCache))
            {
                detectCache = new AvfDetectCache();
                DetectCacheDict().Add(docGuid, detectCache);
            }

            return detectCache;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool RemoveAvfLocateCache(Guid docGuid)
		{
			docGuid.AssertNotEmpty("docGuid");

            return LocateCacheDict().Remove(docGuid);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool RemoveAvfDetectCache(Guid docGuid)
        {
            docGuid.AssertNotEmpty("docGuid");

            // Only the registry entry is dropped; RemoveAllHighlight is not called on the cache,
            // so highlights it tracks have to be removed before this call if they are to go too.
            // Returns false when the document had no entry.
            return DetectCacheDict().Remove(docGuid);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ClearAvfLocateCaches()
		{
            LocateCacheDict().Clear();
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ClearAvfDetectCaches()
        {
            DetectCacheDict().Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Clear()
		{
		    ClearAvfLocateCaches();
		    ClearAvfDetectCaches();
		}
	}
}
