/*
 * Sorts the references from a pick into three groups: host elements, link instances, and the
 * elements picked inside each link's document. It drops duplicates as it goes. Initiate fills the
 * raw collections. The public wrap properties build ElemWrap and LinkInstanceWrap lists from them
 * on first read and cache them. AllElemWraps lists the host wraps first, then the linked ones.
 * PickedDataEmptyException is an exception with a default message for an empty pick result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Autodesk.Revit.DB;




namespace RevitCommon
{
    public class PickedData
    {
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private readonly List<Element>                                        _hostElems;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private readonly List<RevitLinkInstance>                              _linkInstances;
        /// <summary>
        /// Keyed by link instance id. An entry is added for each picked link instance even if no
        /// element inside it resolves, so LinkInstanceIds can include links whose lists are empty.
        /// </summary>
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private readonly Dictionary<ElementId, List<Element>>                 _linkElemsMap;
        private          Document                                             _hostDoc;
        /// <summary>
        /// Each cache below is built on its property's first read and not rebuilt. A later Initiate
        /// adds to the raw lists but leaves an already built cache as it was.
        /// </summary>
        private          ReadOnlyCollection<Reference>                        _references;
        private          ReadOnlyCollection<ElemWrap>                         _hostElemWraps;
        private          ReadOnlyCollection<LinkInstanceWrap>                 _linkInstanceWraps;
        private          ReadOnlyCollection<ElemWrap>                         _linkElemWraps;
        private          ReadOnlyCollection<ElemWrap>                         _allElemWraps;


        public PickedData()
        {
            _hostElems = new List<Element>();
            _linkInstances = new List<RevitLinkInstance>();
            _linkElemsMap = new Dictionary<ElementId, List<Element>>();
        }


        #region 操作

        /// <summary>
        /// Both arguments must be non-null. Each reference is resolved in the host document, and
        /// references that resolve to nothing are skipped. Duplicate checks use SameElemComparer,
        /// so the same element picked twice is kept once.
        /// </summary>
        public virtual void Initiate(Document hostDoc, IEnumerable<Reference> references)
        {
            Common.ArgumentHelperExtensions.AssertNotNull(hostDoc, nameof(hostDoc));
            Common.ArgumentHelperExtensions.AssertNotNull(references, nameof(references));

            HostDoc    = hostDoc;
            References = references.ToList().AsReadOnly();

            foreach (var @ref in References)
            {
                var elem = HostDoc.GetElement(@ref);
                if (elem != null)
                {
                    var linkInst = elem as RevitLinkInstance;
                    if ( linkInst != null)
                    {
                        if (!_linkInstances.Contains(linkInst, SameElemComparer.Default))
                            _linkInstances.Add(linkInst);

                        if (!_linkElemsMap.ContainsKey(linkInst.Id))
                            _linkElemsMap.Add(linkInst.Id, new List<Element>());

                        // A reference into a link has the inner element's id in LinkedElementId.
                        // When that id is invalid, the link instance itself was picked, and it
                        // keeps an empty element list.
                        if (@ref.LinkedElementId != null && @ref.LinkedElementId != ElementId.InvalidElementId)
                        {
                            var linkDoc = linkInst.GetLinkDocument();
                            // The linked element is looked up in the link's own document, not the
                            // host document.
                            var linkElem = linkDoc.GetElement(@ref.LinkedElementId);
                            if (linkElem != null && !_linkElemsMap[linkInst.Id].Contains(linkElem, SameElemComparer.Default))
                                _linkElemsMap[linkInst.Id].Add( linkElem);
                        }
                    }
                    else if (!_hostElems.Contains(elem, SameElemComparer.Default))
                        _hostElems.Add(elem);
                }
            }
        }

        #endregion


        #region 属性

        protected Document HostDoc
        {
            get => _hostDoc;
            set => _hostDoc = value;
        }

        public ReadOnlyCollection<Reference> References
        {
            get => _references;
            private set => _references = value;
        }

        public ReadOnlyCollection<ElemWrap> HostElemWraps
        {
            get
            {
                return _hostElemWraps ?? (_hostElemWraps = _hostElems.Select(a => new ElemWrap(a)).ToList().AsReadOnly());
            }
        }

        public ReadOnlyCollection<LinkInstanceWrap> LinkInstanceWraps
        {
            get
            {
                return _linkInstanceWraps ?? (_linkInstanceWraps = _linkInstances.Select(a => new LinkInstanceWrap( a)).ToList().AsReadOnly());
            }
        }

        public ReadOnlyCollection<ElemWrap> LinkElemWraps
        {
            get
            {
                // Flattens the map into one ElemWrap per linked element, each paired with its link
                // instance fetched from the host document by key. For example, two elements picked
                // in link A and one in link B give three wraps.
                return _linkElemWraps ?? (_linkElemWraps = _linkElemsMap.Select(kvp => new { kvp, linkInstId = kvp.Key })
                                           .Select(a => new { a, rli =( RevitLinkInstance)HostDoc.GetElement( a.linkInstId) })
                                           .SelectMany( a => a.a.kvp.Value, ( a, b ) => new ElemWrap(b, a.rli))
                                           .ToList()
                                           .AsReadOnly());
            }
        }

        public ReadOnlyCollection<ElemWrap> AllElemWraps
        {
            get
            {
                // Reads through the two wrap properties, so it also fills their caches.
                return _allElemWraps ?? (_allElemWraps = HostElemWraps.Concat(LinkElemWraps).ToList().AsReadOnly());
            }
        }


        public IEnumerable<ElementId> LinkInstanceIds
        {
            get => _linkElemsMap.Keys.Select(a => a);
        }

        public IEnumerable<Element> HostElements
        {
            get => HostElemWraps.Select(a => a.Elem);
        }

        public IEnumerable<Element> LinkElements
        {
            // Reads the raw map directly rather than the cached wraps, unlike HostElements.
            get => _linkElemsMap.SelectMany(a => a.Value);
        }

        #endregion
    }

    [Serializable]
    public sealed partial class PickedDataEmptyException : Exception
    {
        public PickedDataEmptyException()
            : this("拾取结果为空")
        { }

        public PickedDataEmptyException(string message)
            : base(message)
        { }

        /// <summary>
        /// Used when the exception is deserialized.
        /// </summary>
        private PickedDataEmptyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
