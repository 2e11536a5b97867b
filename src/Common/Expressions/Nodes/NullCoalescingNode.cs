namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents the null-coalescing operator, a ?? b.
    /// </summary>
    internal sealed class NullCoalescingNode : BinaryNode
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="NullCoalescingNode" /> class.
        /// </summary>
        public NullCoalescingNode(Node leftNode, Node rightNode)
            : base(leftNode, rightNode)
        {
        }

        /// <inheritdoc />
        protected override string OperatorSymbols
        {
            get
            {
                return "??";
            }
        }

        /// <inheritdoc />
        public override object Evaluate(params object[] variables)
        {
            // The right side is evaluated only when the left one is null.
            return this.LeftNode.Evaluate(variables) ?? this.RightNode.Evaluate(variables);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "(" + this.LeftNode + " " + this.OperatorSymbols + " " + this.RightNode + ")";
        }
    }
}
