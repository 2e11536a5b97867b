namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents the logical or bitwise OR, a | b.
    /// </summary>
    internal sealed class LogicalOrNode : LogicalNode
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="LogicalOrNode" /> class.
        /// </summary>
        public LogicalOrNode(Node leftNode, Node rightNode)
            : base(leftNode, rightNode)
        {
        }

        /// <inheritdoc />
        protected override string OperatorSymbols
        {
            get
            {
                return "|";
            }
        }

        /// <inheritdoc />
        protected override bool Compute(bool left, bool right)
        {
            return left | right;
        }

        /// <inheritdoc />
        protected override long Compute(long left, long right)
        {
            return left | right;
        }
    }
}
