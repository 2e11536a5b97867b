/*
 * A tree-view node with a fixed title meant to stand for the whole set; its name, string form and
 * clone all come from that title.
 */
using Common;

namespace MainUi
{
    public sealed class CheckAllNode : TreeViewElement
    {
        public CheckAllNode()
        {
            Title = "全部";
        }

        public CheckAllNode(CheckAllNode other) : base(other)
        {
        }


        public string Name => Title;


        public override string ToString()
        {
            return Title;
        }


        public override object Clone()
        {
            return new CheckAllNode(this);
        }
    }
}
