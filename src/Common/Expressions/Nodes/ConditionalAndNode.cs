namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents the conditional AND, a &amp;&amp; b.
    /// </summary>
    internal sealed class ConditionalAndNode : BinaryNode
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ConditionalAndNode" /> class.
        /// </summary>
        public ConditionalAndNode(Node leftNode, Node rightNode)
            : base(leftNode, rightNode)
        {
        }

        /// <inheritdoc />
        protected override string OperatorSymbols
        {
            get
            {
                return "&&";
            }
        }

        /// <inheritdoc />
        public override object Evaluate(params object[] variables)
        {
            // Short-circuits: the right side is evaluated only when the left one is true.
            bool left = ToBoolean(this.LeftNode.Evaluate(variables), this.OperatorSymbols);
            if (!left)
            {
                return false;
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
