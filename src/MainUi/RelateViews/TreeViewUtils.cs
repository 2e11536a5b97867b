/*
 * Node types for the view-selection tree: a root, a check-all node, nodes grouping views by type,
 * and leaf nodes that wrap one Revit view. Each derives from TreeViewElement and implements Clone
 * through a private copy constructor that chains to the base copy constructor and then copies its
 * own fields. ViewTypeNode accepts only the types in ALLOWED_VIEW_TYPES and throws for others.
 * ViewNode can be built from a View or from a document plus element id, checking its input and
 * caching the element, its type, name, id and document. The view model flattens a tree down to
 * these leaves to collect the checked view ids.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace MainUi.RelateViews
{
    /// <summary> Tree结构根节点。 </summary>
    /// <remarks> 根节点下有"全选"节点，一系列ViewType节点。 </remarks>
    public sealed class TreeRootElement : TreeViewElement
    {
        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TreeRootElement(string title) : base(title)
        {
        }

        /// <summary>"Clone"方法的拷贝函数。</summary>
        /// <param name="other">源。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private TreeRootElement(TreeRootElement other) : base(other)
        {
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Clone()
        {
            // Clone yields a new root built by the copy constructor, which copies only what the
            // base copy constructor copies.
            return new TreeRootElement(this);
        }
    }


    /// <summary> 节点-全选。 </summary>
    /// <remarks> 每个TreeRootNode节点下都有。 </remarks>
    public sealed class CheckAllNode : TreeViewElement
    {
        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CheckAllNode()
        {
            // The title is fixed, and both Name and ToString return it.
            Title = "全部";
        }

        /// <summary>"Clone"方法的拷贝函数。</summary>
        /// <param name="other">源。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private CheckAllNode(CheckAllNode other) : base(other)
        {
        }

        /// <summary> 只读的视图名称属性。 </summary>
        public string Name => Title;

        /// <returns>视图名称。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString() => Title;

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Clone()
        {
            return new CheckAllNode(this);
        }
    }


    /// <summary> 视图-节点。 </summary>
    /// <remarks>
    /// 按视图类型分组的集合的子集，用checkbox表达bool量的表达。
    /// </remarks>
    public sealed class ViewNode : TreeViewElement
    {
        /// <summary> 默认构造函数。 </summary>
        /// <remarks> 仅供无参数构造器的约束，不建议直接使用。 </remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ViewNode()
        {
        }

        /// <summary>标准构造函数。</summary>
        /// <param name="view">视图。</param>
        /// <exception cref="T:System.Exception">传入无效Element。</exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ViewNode(View view)
        {
            // The element is validated before any of its properties are read.
            view.AssertValidElement(nameof(view));
            ViewElement = view;
            ViewType = view.ViewType;
            // Title holds the name at construction time, while ToString reads the current name
            // from the view.
            Title = view.Name;
            ViewId = view.Id;
            Doc = view.Document;
        }

        /// <summary>标准构造函数。</summary>
        /// <param name="doc">文档。</param>
        /// <param name="viewId">Revit视图图元的ID。</param>
        /// <exception cref="T:System.Exception">传入无效Element。</exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ViewNode(Document doc, ElementId viewId)
        {
            // The checks run in order: null document, invalid document, invalid id, then an
            // element that is missing or is not a View.
            doc.AssertNotNull(nameof(doc));
            if (!doc.IsValidObject) throw new Exception("Input invalid Document.");
            if (viewId == ElementId.InvalidElementId)
                throw new InvalidOperationException("传入无效的图元ID。");
            // The type pattern fails both when GetElement returns null and when the element is
            // some other kind of element, so both cases raise the same error.
            if (!(doc.GetElement(viewId) is View view))
                throw new Exception("文档 " + Path.GetFileName(doc.PathName) + " 中不存在ID为 " + viewId +
                                    " 的视图图元。");
            ViewElement = view;
            ViewType = view.ViewType;
            Title = view.Name;
            ViewId = viewId;
            Doc = doc;
        }

        /// <summary>"Clone"方法的拷贝函数。</summary>
        /// <param name="other">源。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ViewNode(ViewNode other) : base(other)
        {
            ViewElement = other.ViewElement;
            ViewType = other.ViewType;
            // other.Name returns other.Title, so the copy carries the source's cached title.
            Title = other.Name;
            ViewId = other.ViewId;
            Doc = other.Doc;
        }

        /// <summary> 具体的视图图元Element。 </summary>
        public View ViewElement { get; private set; }

        /// <summary> 视图类型。 </summary>
        public ViewType ViewType { get; private set; }

        /// <summary> 视图的ID。 </summary>
        internal ElementId ViewId { get; private set; }

        /// <summary> 视图的Document。 </summary>
        internal Document Doc { get; private set; }

        /// <summary> 只读的视图名称属性。 </summary>
        public string Name => Title;

        /// <returns>视图名称。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString() =>
            ViewElement == null || !ViewElement.IsValidObject
                ? ToString(Doc, ViewId)
                : ToString(ViewElement);

        /// <summary> ToString方法的静态版本。 </summary>
        [MethodImpl(MethodImplOptions.NoInlining), DebuggerStepThrough]
        public static string ToString(View v) => v.Name;

        /// <summary> ToString方法的静态版本。 </summary>
        [MethodImpl(MethodImplOptions.NoInlining), DebuggerStepThrough]
        public static string ToString(Document doc, ElementId vId) => doc.GetElement(vId).Name;

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Clone()
        {
            return new ViewNode(this);
        }
    }


    /// <summary> 节点-视图类型。 </summary>
    /// <remarks> 对于想很多都是纯逻辑层级结构，有一些GUI本身的构造。 </remarks>
    public sealed class ViewTypeNode : TreeViewElement
    {
        /// <summary> 描述所有视图类型的字符串。 </summary>
        public const string ALL_VIEW_TYPES = "全部";

        /// <summary> 模型管理器UI支持的视图类型。 </summary>
        /// <remarks> The view types whose field of view RelateViewsUtils.FovOutline can compute. </remarks>
        public static ViewType[] ALLOWED_VIEW_TYPES =
        {
            ViewType.FloorPlan, ViewType.CeilingPlan, ViewType.EngineeringPlan, ViewType.AreaPlan, ViewType.Elevation, ViewType.ThreeD
        };

        /// <summary>默认构造函数。</summary>
        /// <remarks>仅供无参数构造器的约束，不建议直接使用。</remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ViewTypeNode()
        {
            // Only a placeholder title is set, and ViewType keeps the enum's default value.
            Title = "未定义视图类别";
        }

        /// <summary>标准构造函数。</summary>
        /// <param name="vt">视图类型。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ViewTypeNode(ViewType vt)
        {
            // The type is checked with Contains against ALLOWED_VIEW_TYPES; for example
            // ViewType.Section is not in that list, so it throws.
            if (ALLOWED_VIEW_TYPES.Contains(vt))
            {
                ViewType = vt;
                // Title is set once here, while ToString recomputes the display name from ViewType
                // on each call.
                Title = ViewUtils.ToString(vt);
            }
            else
            {
                throw new Exception("不支持的视图类型：" + vt);
            }
        }

        /// <summary>Clone方法的拷贝函数。</summary>
        /// <param name="other">拷贝的源</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ViewTypeNode(ViewTypeNode other) : base(other)
        {
            // Only ViewType is copied here; the base copy constructor handles the rest.
            ViewType = other.ViewType;
        }

        /// <summary> 视图类型。 </summary>
        public ViewType ViewType { get; private set; }

        /// <summary> 只读的视图类型名。 </summary>
        public string Name => Title;

        /// <returns>视图类型名。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString() => ViewUtils.ToString(ViewType);

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Clone()
        {
            return new ViewTypeNode(this);
        }
    }
}
