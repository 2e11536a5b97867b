/*
 * Decides which Revit elements and references a user may pick during interactive selection.
 * AllowElement records the element's document and, unless it lets a link instance through
 * directly, runs the shared Filter checks. Filter checks in a fixed order: pinned state, excluded
 * ids, categories, exact runtime types, predicates, then an ElementFilter, logging why it rejects.
 * AllowReference reads the document stored by AllowElement, so it depends on AllowElement having
 * run first. With IfLinkElement set, AllowReference runs Filter on the element inside the linked
 * document; otherwise it applies RefWrapPredicates.
 */
namespace RevitCommon
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Mechanical;
    using Autodesk.Revit.UI.Selection;
    using Common;
    using Common.Collections;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    public class SelectionFilter : ISelectionFilter
    {
        /// <summary>
        /// Assigned only in AllowElement; AllowReference reads it without setting it.
        /// </summary>
        private Document Doc { get; set; }

        [Obsolete("直接在 ElemPredicates 中筛选")]
        public bool AllowPinned { get; set; } = true;
        public ICollection<BuiltInCategory> AllowCategories { get; } = new HashSet<BuiltInCategory>();
        public ICollection<Type> AllowTypes { get; } = new HashSet<Type>();
        /// <summary>
        /// Types are matched by exact runtime type, so a subclass of a listed type does not match.
        /// ExcludingTypes is checked before AllowTypes, so a type listed in both is rejected.
        /// </summary>
        public ICollection<Type> ExcludingTypes { get; } = new HashSet<Type>();
        public ICollection<ElementId> ExcludingElementIds { get; } = new HashSet<ElementId>();

        /// <summary>
        /// 测试 Element。
        /// <see langword="true"/> 代表通过。
        /// </summary>
        public IList<Predicate<Element>> Predicates { get; } = new List<Predicate<Element>>();

        public ElementFilter ElementFilter { get; set; }

        /// <summary>
        /// For a non-link reference, every entry must return true; null entries are skipped, and an
        /// empty list accepts every reference.
        /// </summary>
        public IList<Predicate<RefWrap>> RefWrapPredicates { get; } = new List<Predicate<RefWrap>>();

        /// <summary>
        /// Switches AllowReference to testing the element inside a linked model instead of applying
        /// RefWrapPredicates.
        /// </summary>
        internal bool IfLinkElement { get; set; }

        /// <summary>
        /// An empty set lets any link instance through on the link path.
        /// </summary>
        private HashSet<ElementId> allowedLinkIds { get; } = new HashSet<ElementId>();
        /// <summary>
        /// When true, AllowElement accepts link instances before any Filter check, so exclusions
        /// and categories do not apply to them.
        /// </summary>
        public bool AllowLinkInstance { get; set; }

        /// <summary>
        /// 设置允许拾取的链接实例图元 Id，只用于 <see cref="AllowReference"/> 方法的链接图元情景。
        /// </summary>
        public void SetAllowedLinkIds(IEnumerable<ElementId> linkInstIds)
        {
            // Clearing first makes each call replace the set rather than extend it; null leaves it
            // empty, which allows every link.
            allowedLinkIds.Clear();
            if (linkInstIds != null)
                allowedLinkIds.AddRange(linkInstIds);
        }

        /// <summary>
        /// Returns false at the first failing check, so later predicates and the ElementFilter
        /// never run for an element already rejected.
        /// </summary>
        protected bool Filter(Element elem)
        {
            if (elem.Pinned && !AllowPinned)
            {
                DiagnosticUtils.FilterWriteLine("不允许锁定的图元，返回 false。");
                return false;
            }

            if (ExcludingElementIds != null
                && ExcludingElementIds.Count > 0
                && ExcludingElementIds.Contains(elem.Id))
            {
                DiagnosticUtils.FilterWriteLine($"{nameof(ExcludingElementIds)} 要排除 {elem.Id.IntegerValue}" + "，返回 false。");
                return false;
            }

            // An empty set accepts every category, including elements with no built-in category;
            // once the set is non-empty, INVALID is always rejected.
            if (AllowCategories != null
                && AllowCategories.Count > 0)
            {
                var bic = elem.GetBuiltInCategory();
                if (bic == BuiltInCategory.INVALID)
                {
                    DiagnosticUtils.FilterWriteLine("BuildInCategory.INVALID，返回 false。");
                    return false;
                }
                if (!AllowCategories.Contains(bic))
                {
                    DiagnosticUtils.FilterWriteLine("AllowCategories 不包含 " + bic + "，返回 false。");
                    return false;
                }
            }

            var type = elem.GetType();
            if (ExcludingTypes != null
                && ExcludingTypes.Count > 0
                && ExcludingTypes.Contains(type))
            {
                DiagnosticUtils.FilterWriteLine("ExcludingTypes 要排除 " + type.Name + "，返回 false。");
                return false;
            }
            if (AllowTypes != null
                && AllowTypes.Count > 0
                && !AllowTypes.Contains(type))
            {
                DiagnosticUtils.FilterWriteLine("AllowTypes 不包含 " + type.Name + "，返回 false。");
                return false;
            }

            if (Predicates != null
                && Predicates.Count > 0)
            {
                for (int i = 0; i < Predicates.Count; i++)
                {
                    // A null entry counts as passing.
                    if (Predicates[i] != null && !(Predicates[i](elem)))
                    {
                        DiagnosticUtils.FilterWriteLine("Predicates[" + i + "] 不通过，返回 false。");
                        return false;
                    }
                }
            }

            if (ElementFilter != null
                && !ElementFilter.PassesFilter(elem))
            {
                DiagnosticUtils.FilterWriteLine("ElementFilter 不通过，返回 false。");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each read builds a new instance, so changes to one returned filter do not carry over to
        /// later reads.
        /// </summary>
        public static SelectionFilter Default => new SelectionFilter();
        [SuppressMessage("Usage", "RA0001:Member or local function contains unused parameter", Justification = "<挂起>")]
        public static SelectionFilter RegularMep
        {
            get
            {
                var res = new SelectionFilter();

                res.Predicates.Add(elem => elem.IsRegularMep());

                return res;
            }
        }
        public static SelectionFilter RegularHorizontalMep
        {
            get
            {
                // RegularMep supplies a fresh filter that already holds the IsRegularMep
                // predicate. The horizontal test is appended after it, so it runs only on elements
                // that passed the first predicate.
                var res = RegularMep;

                res.Predicates.Add(elem => (elem as MEPCurve).IsHorizontal());

                return res;
            }
        }
        [SuppressMessage("Usage", "RA0001:Member or local function contains unused parameter", Justification = "<挂起>")]
        public static SelectionFilter RegularVerticalMep
        {
            get
            {
                var res = RegularMep;

                res.Predicates.Add(elem => (elem as MEPCurve).IsVertical());

                return res;
            }
        }

        #region 接口实现

        public virtual bool AllowElement(Element elem)
        {
            try
            {
                // Stored for AllowReference, which receives only a Reference.
                this.Doc = elem.Document;

                if (AllowLinkInstance && elem is RevitLinkInstance)
                    return true;

                return this.Filter(elem);
            }
            catch (Exception e)
            {
                DiagnosticUtils.FilterWriteLine("AllowElement引发异常：" + DiagnosticUtils.GetExceptionMessage(e));
                // Rethrowing after logging keeps the exception visible instead of turning it into
                // a rejection.
                throw;
            }
        }

        /// <summary>
        /// Takes the same path as AllowElement, including recording the element's document.
        /// </summary>
        public bool TestElem(Element elem) => AllowElement(elem);

        public virtual bool AllowReference(Reference reference, XYZ position)
        {
            DiagnosticUtils.FilterWriteLine($"{nameof(reference.GlobalPoint)} == {reference.GlobalPoint.ToString2()}, {nameof(position)} == {position.ToString2()}");
            try
            {
                if (IfLinkElement)
                {
                    DiagnosticUtils.FilterWriteLine("AllowReference, 拾取链接图元");
                    var elem = Doc.GetElement(reference);
                    if (elem is RevitLinkInstance linkInst)
                    {
                        // For example, with allowedLinkIds {A}, a reference through link B falls
                        // through to false; with an empty set, either link reaches Filter.
                        if (allowedLinkIds == null
                            || allowedLinkIds.Count <= 0
                            || allowedLinkIds.Contains(linkInst.Id))
                        {
                            var linkDoc = linkInst.GetLinkDocument();
                            // LinkedElementId identifies the element within the linked document,
                            // so it is looked up there rather than in Doc. Filter then applies the
                            // same rules as for host elements.
                            var linkElem = linkDoc.GetElement(reference.LinkedElementId);
                            return Filter(linkElem);
                        }
                    }
                    return false;
                }
                else
                {
                    if (RefWrapPredicates != null
                        && RefWrapPredicates.Count > 0)
                    {
                        // One RefWrap is built and shared by every predicate.
                        var refWrap = new RefWrap(Doc, reference);
                        for (int i = 0; i < RefWrapPredicates.Count; i++)
                        {
                            if (RefWrapPredicates[i] != null && !(RefWrapPredicates[i](refWrap)))
                            {
                                DiagnosticUtils.FilterWriteLine("RefWrapPredicates[" + i + "] 不通过，返回 false。");
                                return false;
                            }
                        }
                        return true;
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                DiagnosticUtils.FilterWriteLine("AllowReference引发异常：" + DiagnosticUtils.GetExceptionMessage(e));
                throw;
            }
        }
        #endregion
    }
}
