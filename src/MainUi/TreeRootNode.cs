/*
 * Root node of a tree view whose fixed title serves as its name; Clone copies it through the base
 * copy constructor.
 */
using Common;

namespace MainUi
{
    /// <summary>
    /// 树状结构的根节点。
    /// </summary>
    public sealed class TreeRootNode : TreeViewElement
    {
        public TreeRootNode()
        {
            Title = "{根节点}";
        }

        private TreeRootNode(TreeRootNode other) : base(other)
        {
        }

        public string Name => Title;

        public override object Clone()
        {
            return new TreeRootNode(this);
        }
    }
}
