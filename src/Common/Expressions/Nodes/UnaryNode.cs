namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents a unary node.
    /// </summary>
    internal abstract class UnaryNode : Node
    {
        /// <summary>
        /// Base for one-operand nodes. The operand is set once in the constructor.
        /// </summary>
        private readonly Node node;

        /// <summary>
        ///     Initializes a new instance of the <see cref="UnaryNode" /> class.
        /// </summary>
        /// <param name="node">
        ///     The operand node.
        /// </param>
        protected UnaryNode(Node node)
        {
            this.node = node;
        }

        /// <summary>
        ///     Gets the symbols used as operator.
        /// </summary>
        protected abstract string OperatorSymbols { get; }

        /// <summary>
        ///     Gets the operand node.
        /// </summary>
        public Node Node
        {
            get
            {
                return this.node;
            }
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return this.OperatorSymbols + this.node;
        }
    }
}
