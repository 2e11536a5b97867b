/*
 * Keeps per-kind sets of element wraps, with one dictionary for elements outside any link and one
 * per link instance. A link's dictionary is created on first request and can be dropped by link id
 * or all at once.
 */
using System.Collections.Generic;
using System.Linq;
using RevitCommon;

namespace Detection
{
    public class KindElementCache
    {
        private readonly IDictionary<IKind, ISet<ElemWrap>> outerCache;
        private readonly IDictionary<LinkInstanceWrap, IDictionary<IKind, ISet<ElemWrap>>> linksCache;

        public KindElementCache()
        {
            this.outerCache = new Dictionary<IKind, ISet<ElemWrap>>();
            this.linksCache = new Dictionary<LinkInstanceWrap, IDictionary<IKind, ISet<ElemWrap>>>();
        }

        /// <summary>
        /// A null instance returns the shared outer dictionary; otherwise the link's dictionary is
        /// created once and reused on later calls.
        /// </summary>
        public IDictionary<IKind, ISet<ElemWrap>> GetOrCreateInstanceCache(LinkInstanceWrap instance)
        {
            if (instance == null)
                return this.outerCache;

            if (!this.linksCache.TryGetValue(instance, out IDictionary<IKind, ISet<ElemWrap>> cache))
            {
                cache = new Dictionary<IKind, ISet<ElemWrap>>();
                this.linksCache.Add(instance, cache);
            }

            return cache;
        }

        /// <summary>
        /// Finds the link by its id value; an unknown id does nothing, and the outer cache is never
        /// touched.
        /// </summary>
        public void RemoveInstanceCache(int instanceId)
        {
            LinkInstanceWrap instance = this.linksCache.Keys.FirstOrDefault(k => k.IdValue == instanceId);

            if (instance == null) return;
            
            this.linksCache.Remove(instance);
        }
        
        public void Clear()
        {
            this.outerCache.Clear();
            this.linksCache.Clear();
        }
    }
}
