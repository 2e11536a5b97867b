namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents the conditional OR, a || b.
    /// </summary>
    internal sealed class ConditionalOrNode : BinaryNode
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ConditionalOrNode" /> class.
        /// </summary>
        public ConditionalOrNode(Node leftNode, Node rightNode)
            : base(leftNode, rightNode)
        {
        }

        /// <inheritdoc />
        protected override string OperatorSymbols
        {
            get
            {
                return "||";
            }
        }

        /// <inheritdoc />
        public override object Evaluate(params object[] variables)
        {
            // Short-circuits: the right side is evaluated only when the left one is false.
            bool left = ToBoolean(this.LeftNode.Evaluate(variables), this.OperatorSymbols);
            if (left)
            {
                return true;
            }

            return ToBoolean(this.RightNode.Evaluate(variables), this.OperatorSymbols);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "(" + this.LeftNode + " " + this.OperatorSymbols + " " + this.RightNode + ")";
        }
    }
}
