/*
 * Keeps the per-run state of a Detector: the leaf kinds from its granule records, the elements
 * filtered per kind for the host (keyed by null) and for each link instance, the collider and
 * checked caches, the tracked link instances, and the selection split into host and per-link sets.
 * InitializeCache must run first; it clears everything and rebuilds it from the parent. The Append
 * and Remove methods then patch these caches as elements or link instances come and go.
 * SeparateLinkInstances pulls link instances out of a batch of incoming elements and returns them
 * apart from the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Common;
using Common.Collections;
using RevitCommon;

namespace Detection
{
    internal class DetectCache
    {
        #region Fields

        private readonly Detector parent;
        /// <summary>
        /// Per link instance (null for the host), holds a map from each kind to the set of matching
        /// elements.
        /// </summary>
        private readonly KindElementCache filteredCache = new KindElementCache();
        private readonly ColliderCache colliderCache = new ColliderCache();
        private readonly CheckedCache checkedCache = new CheckedCache();

        private readonly ICollection<LinkInstanceWrap> linkInstances = new HashSet<LinkInstanceWrap>();
        private readonly ISet<ElemWrap> hostSelectionCache = new HashSet<ElemWrap>();
        /// <summary>
        /// Selected elements from linked documents, grouped by their link instance; only
        /// AnalyseFillSelectionElements adds to it.
        /// </summary>
        private readonly IDictionary<LinkInstanceWrap, ISet<ElemWrap>> linkSelectionCache = new Dictionary<LinkInstanceWrap, ISet<ElemWrap>>();

        /// <summary>
        /// Every per-kind loop below iterates this set, so those loops do nothing until
        /// InitializeCache has filled it.
        /// </summary>
        private readonly ISet<IKind> kinds = new HashSet<IKind>();

        #endregion

        #region Ctor
        public DetectCache(Detector parent)
        {
            parent.AssertNotNull("parent");
            this.parent = parent;
        }
        #endregion

        #region Properties
        public KindElementCache FilteredCache { get { return this.filteredCache; } }
        public ColliderCache ColliderCache { get { return this.colliderCache; } }
        public CheckedCache CheckedCache { get { return this.checkedCache; } }
        public ICollection<LinkInstanceWrap> LinkInstances { get { return this.linkInstances; } }
        public ISet<ElemWrap> HostSelectionCache { get { return hostSelectionCache; } }
        public IDictionary<LinkInstanceWrap, ISet<ElemWrap>> LinkSelectionCache { get { return linkSelectionCache; } }


        /// <summary>
        /// Builds a new set on each read, so a caller holds a snapshot that does not follow later
        /// changes to LinkInstances.
        /// </summary>
        internal ISet<int> LinkInstanceIdValueSet
        {
            get
            {
                return this.LinkInstances.Select(a => a.IdValue).ToHashSet();
            }
        }

        private Detector Parent
        {
            get
            {
                return this.parent;
            }
        }


        private ISet<IKind> Kinds
        {
            get
            {
                return this.kinds;
            }
        }
        #endregion

        #region Methods
        public void InitializeCache()
        {
            // Clearing first makes a repeated call rebuild from scratch instead of merging with
            // stale data.
            Clear();
            // 初始化类别。
            var set = new HashSet<IKind>();
            foreach (var granuleRecord in this.Parent.GranuleRecords)
            {
                set.AddRange(granuleRecord.GetLeafKinds());
            }

            this.Kinds.UnionWith(set);
            // 初始化关联的链接模型。
            if (this.Parent.RevitLink)
            {
                LinkInstances.AddRange(this.Parent.GetLinkInstances());
            }
            // 初始化两类选择集。
            if (this.Parent.DetectRange == DetectRange.Selection)
                AnalyseFillSelectionElements(this.Parent.SelectedElements);
            // 初始化过滤缓存。
            var kindToElemsWithoutLink = FilteredCache.GetOrCreateInstanceCache(null);
            foreach (var kind in this.Kinds)
            {
                // Right after Clear the host entry for a kind is missing, so it gets filled here;
                // link entries below are overwritten without this check.
                if (!kindToElemsWithoutLink.ContainsKey(kind))
                {
                    // Passes null where the link loop passes a link instance, matching the null
                    // key used for the host cache.
                    kindToElemsWithoutLink[kind] = this.Parent.FilterDocByKind(null, kind);
                }
                if (this.Parent.RevitLink)
                {
                    // Each kind is filtered once per link instance, so the work grows with kinds
                    // times link instances.
                    foreach (var linkInstance in LinkInstances)
                    {
                        var kindToElemsWithLink = FilteredCache.GetOrCreateInstanceCache(linkInstance);
                        kindToElemsWithLink[kind] = this.Parent.FilterDocByKind(linkInstance, kind);
                    }
                }
            }
        }
        public void AppendElements(ICollection<ElemWrap> dynamicElemWraps)
        {
            dynamicElemWraps.AssertNotNull("dynamicElemWraps");
            var kindToElemsWithoutLink = FilteredCache.GetOrCreateInstanceCache(null);
            foreach (var kind in this.Kinds)
            {
                ISet<ElemWrap> elems;
                kindToElemsWithoutLink.TryGetValue(kind, out elems);
                // Kinds with no host entry are skipped, so new elements only join sets that
                // InitializeCache created.
                if (elems != null)
                {
                    var list = DetectUtils.GetElementsByKindFromList(kind, dynamicElemWraps);
                    elems.UnionWith(list);
                }
            }
        }
        public void AppendLinkInstances(ICollection<LinkInstanceWrap> dynamicLinkInstanceWraps)
        {
            dynamicLinkInstanceWraps.AssertNotNull("dynamicLinkInstanceWraps");
            LinkInstances.AddRange(dynamicLinkInstanceWraps);
            // Refilters every tracked link instance, not just the ones passed in, replacing each
            // kind's set.
            foreach (var kind in this.Kinds)
            {
                foreach (var linkInstance in LinkInstances)
                {
                    var kindToElemsWithLink = FilteredCache.GetOrCreateInstanceCache(linkInstance);
                    kindToElemsWithLink[kind] = this.Parent.FilterDocByKind(linkInstance, kind);
                }
            }
        }
        public void RemoveElements(ICollection<ElemWrap> elemWraps)
        {
            elemWraps.AssertNotNull("elemWraps");
            var kindToElemsWithoutLink = FilteredCache.GetOrCreateInstanceCache(null);
            // Only host-side sets are trimmed; the link entries are left as they are.
            foreach (var elems in kindToElemsWithoutLink.Values)
            {
                elems.ExceptWith(elemWraps);
            }
            this.CheckedCache.RemoveAllRelated(elemWraps);
            elemWraps.ForEach(a =>
            {
                ColliderCache.RemoveColliderByElement(a);
            });
        }
        public void RemoveLinkInstances(ICollection<LinkInstanceWrap> linkInstances)
        {
            linkInstances.AssertNotNull("linkInstances");
            linkInstances.ForEach(a =>
            {
                // Caches are dropped by IdValue, so they match even when a different wrap object
                // for the same instance is passed.
                FilteredCache.RemoveInstanceCache(a.IdValue);
            });
            linkInstances.ForEach(a =>
            {
                CheckedCache.RemoveInstanceCache(a.IdValue);
            });
            linkInstances.ForEach(a =>
            {
                ColliderCache.RemoveInstanceColliders(a.IdValue);
            });
            linkInstances.ForEach(a =>
            {
                // Unlike the steps above, this removal relies on the collection's equality for the
                // wrap itself.
                LinkInstances.Remove(a);
            });
            // Keys are matched by IdValue and copied into a list first, because removing from the
            // dictionary while enumerating its Keys would throw.
            var remLinkInstanceSelection = LinkSelectionCache.Keys.Where(a => linkInstances.Any(b => b.IdValue == a.IdValue)).ToList();
            remLinkInstanceSelection.ForEach(a =>
            {
                LinkSelectionCache.Remove(a);
            });
        }
        public void AnalyseFillSelectionElements(ICollection<ElemWrap> selectedElements)
        {
            selectedElements.AssertNotNull("selectedElements");
            // Both selection caches are rebuilt on each call rather than merged.
            HostSelectionCache.Clear();
            LinkSelectionCache.Clear();

            foreach (var selected in selectedElements)
            {
                if (selected.IsLinked)
                {
                    ISet<ElemWrap> set;
                    // The first selected element from a link instance creates that instance's set;
                    // later ones join it.
                    if (!LinkSelectionCache.TryGetValue(selected.LinkInstanceWrap, out set))
                    {
                        set = new HashSet<ElemWrap>();
                        LinkSelectionCache.Add(selected.LinkInstanceWrap, set);
                    }
                    set.Add(selected);
                }
                else
                {
                    HostSelectionCache.Add(selected);
                }
            }

        }
        public ISet<LinkInstanceWrap> SeparateLinkInstances(ISet<ElemWrap> dynamicElemWraps)
        {
            dynamicElemWraps.AssertNotNull("dynamicElemWraps");
            // The snapshot is taken once, so instances added to LinkInstances during the loop are
            // not seen as already tracked.
            var linkInstanceIdValueSet = LinkInstanceIdValueSet;
            var addLinkInstances = new HashSet<LinkInstanceWrap>();
            var remElements = new List<ElemWrap>();
            foreach (var dynamicElemWrap in dynamicElemWraps)
            {
                var linkInstance = dynamicElemWrap.Elem as RevitLinkInstance;
                if (linkInstance != null)
                {
                    // Every link instance element leaves the input set, even one that is then
                    // skipped below.
                    remElements.Add(dynamicElemWrap);
                    if (linkInstanceIdValueSet.Contains(dynamicElemWrap.IdValue))
                    {
                        // An instance that is already tracked is returned, but it is not added to
                        // LinkInstances a second time.
                        addLinkInstances.Add((LinkInstanceWrap)linkInstance);
                        continue;
                    }
                    // A new instance is accepted only in View range when it is not hidden in the
                    // parent's view, or in Document range; in any other range, such as Selection,
                    // it is dropped.
                    switch (Parent.DetectRange)
                    {
                        case DetectRange.View:
                            if (linkInstance.IsHidden(Parent.View)) continue;
                            break;
                        case DetectRange.Document:
                            break;
                        default:
                            continue;
                    }
                    var linkInstanceWrap = (LinkInstanceWrap)linkInstance;
                    {
                        addLinkInstances.Add(linkInstanceWrap);
                        LinkInstances.Add(linkInstanceWrap);
                    }
                }
            }
            dynamicElemWraps.ExceptWith(remElements);
            // Returns null rather than an empty set when no link instance was accepted, so callers
            // must check for null.
            return addLinkInstances.IsEmpty() ? null : addLinkInstances;
        }
        /// <summary>
        /// Clears the kinds and the stored instance data of all caches. InitializeCache fills the
        /// kinds set again.
        /// </summary>
        public void Clear()
        {
            this.Kinds.Clear();
            FilteredCache.Clear();
            ColliderCache.Clear();
            CheckedCache.Clear();
            // Also empties the link instance list, so link caches are only rebuilt when RevitLink
            // is set during InitializeCache.
            LinkInstances.Clear();
            HostSelectionCache.Clear();
            LinkSelectionCache.Clear();
        }
        #endregion
    }
}
