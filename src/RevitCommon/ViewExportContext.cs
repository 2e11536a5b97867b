/*
 * Collects the elements that a Revit custom export visits, keeping the main document's elements
 * apart from those reached through each loaded link instance. OnElementBegin resolves each id
 * against the main document, or against the link document on top of the link stack while a link is
 * being walked. A link instance with a loaded document is pushed so that traversal continues into
 * it, and any other element is recorded while its geometry is skipped. OnLinkEnd pops that stack,
 * so every pop needs an earlier push. GetInstanceElemWraps hands out copies of the collected sets
 * once the export has run.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Autodesk.Revit.DB;
using Common;
using Common.Collections;
namespace RevitCommon
{
    /// <summary>
    /// 视图导出支持
    /// 包含视图中元素集、链接实例中元素集
    /// </summary>
    public class ViewExportContext : IExportContext
    {
        private readonly Document _mainDocument;
        /// <summary>
        /// Link instances currently being walked, innermost on top; when the stack is empty,
        /// element ids belong to the main document.
        /// </summary>
        private readonly Stack<LinkInstanceWrap> _linkInstanceStack;
        private readonly ISet<ElemWrap> _elemWraps;
        /// <summary>
        /// Elements found inside links, grouped by the link instance wrapper that was on top of the
        /// stack when each was visited.
        /// </summary>
        private readonly IDictionary<LinkInstanceWrap, ISet<ElemWrap>> _linkElemWraps;

        /// <summary>
        /// Initializes a new instance of the ViewExportContext class.
        /// </summary>
        /// <param name="mainDocument"></param>
        public ViewExportContext(Document mainDocument)
        {
            _linkInstanceStack = new Stack<LinkInstanceWrap>();
            _elemWraps = new HashSet<ElemWrap>();
            _linkElemWraps = new Dictionary<LinkInstanceWrap, ISet<ElemWrap>>();

            this._mainDocument = mainDocument ?? throw new System.ArgumentNullException(nameof(mainDocument));
        }

        private Stack<LinkInstanceWrap> LinkInstanceStack
        {
            get { return _linkInstanceStack; }
        }

        private ISet<ElemWrap> ElemWraps
        {
            get { return _elemWraps; }
        }

        private IDictionary<LinkInstanceWrap, ISet<ElemWrap>> LinkElemWraps
        {
            get { return _linkElemWraps; }
        }

        /// <summary>
        /// 获取linkInstanceWrap对应的元素集，如果linkInstanceWrap为null，则表示当前文档
        /// </summary>
        /// <param name="linkInstanceWrap"></param>
        /// <returns></returns>
        public ISet<ElemWrap> GetInstanceElemWraps(LinkInstanceWrap linkInstanceWrap)
        {
            if (linkInstanceWrap == null)
            {
                // Returns a copy, so a caller can change the result without touching the collected
                // set.
                return new HashSet<ElemWrap>(this.ElemWraps);
            }

            if (this.LinkElemWraps.TryGetValue(linkInstanceWrap, out var list))
            {
                return new HashSet<ElemWrap>(list);
            }

            // A link that was never recorded or yielded no elements gives an empty set, not null.
            return new HashSet<ElemWrap>();
        }

        public bool Start()
        {
            return true;
        }

        public void Finish()
        {
        }

        public RenderNodeAction OnViewBegin(ViewNode node)
        {
            return RenderNodeAction.Proceed;
        }

        public void OnViewEnd(ElementId elementId)
        {
        }

        public RenderNodeAction OnLinkBegin(LinkNode node)
        {
            return RenderNodeAction.Proceed;
        }

        /// <summary>
        /// 链接实例处理结束，弹出链接实例处理的栈
        /// </summary>
        /// <param name="node"></param>
        public void OnLinkEnd(LinkNode node)
        {
            // Undoes the push made in OnElementBegin; Stack.Pop throws InvalidOperationException
            // if the stack is empty.
            this.LinkInstanceStack.Pop();
        }

        public RenderNodeAction OnElementBegin(ElementId elementId)
        {
            Document doc = null;
            // True means the element belongs to the main document; false means it belongs to the
            // current link.
            var flag = true;
            if (this.LinkInstanceStack.IsEmpty())
            {
                doc = this._mainDocument;
            }
            else
            {
                doc = this.LinkInstanceStack.Peek().LinkDocument;
                flag = false;
            }

            var element = doc.GetElement(elementId);
            // 如果是链接实例，则直接返回，后续进行遍历
            if (element is RevitLinkInstance rvtLink)
            {
                // An unloaded link has no document to resolve its element ids against, so it is
                // skipped and never pushed.
                if (rvtLink.GetLinkDocument() == null)
                {
                    return RenderNodeAction.Skip;
                }

                var linkInstanceWrap = new LinkInstanceWrap(rvtLink);
                // 链接实例处理前，入栈
                this.LinkInstanceStack.Push(linkInstanceWrap);
                return RenderNodeAction.Proceed;
            }

            // 添加到相应的hashset
            if (flag)
            {
                this.ElemWraps.Add(ElemWrap.Create(element));
            }
            else
            {
                // The element is filed under the innermost link and wrapped together with that
                // link, so nested links each keep their own set.
                var linkInstanceWrap = this.LinkInstanceStack.Peek();
                if (!this.LinkElemWraps.TryGetValue(linkInstanceWrap, out var hashSet))
                {
                    hashSet = new HashSet<ElemWrap>();
                    this.LinkElemWraps.Add(linkInstanceWrap, hashSet);
                }

                hashSet.Add(ElemWrap.Create(element, linkInstanceWrap));
            }

            // Skip stops descent into faces and meshes, since only the elements themselves are
            // collected.
            return RenderNodeAction.Skip;
        }

        public void OnElementEnd(ElementId elementId)
        {
        }

        public RenderNodeAction OnInstanceBegin(InstanceNode node)
        {
            // Instance geometry is not needed, so its traversal is skipped.
            return RenderNodeAction.Skip;
        }

        public void OnInstanceEnd(InstanceNode node)
        {
        }

        public RenderNodeAction OnFaceBegin(FaceNode node)
        {
            return RenderNodeAction.Skip;
        }

        public void OnFaceEnd(FaceNode node)
        {
        }

        public void OnMaterial(MaterialNode node)
        {
        }

        public void OnPolymesh(PolymeshTopology node)
        {
        }

        public void OnRPC(RPCNode node)
        {
        }

        public void OnLight(LightNode node)
        {
        }

        public bool IsCanceled()
        {
            // The export is never cancelled from here and runs until Revit finishes the traversal.
            return false;
        }
    }
}
