namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents the logical negation, !x.
    /// </summary>
    internal sealed class NotNode : UnaryNode
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="NotNode" /> class.
        /// </summary>
        /// <param name="node">
        ///     The operand node.
        /// </param>
        public NotNode(Node node)
            : base(node)
        {
        }

        /// <inheritdoc />
        protected override string OperatorSymbols
        {
            get
            {
                return "!";
            }
        }

        /// <inheritdoc />
        public override object Evaluate(params object[] variables)
        {
            object value = this.Node.Evaluate(variables);
            if (value == null)
            {
                return null;
            }

            return !ToBoolean(value, this.OperatorSymbols);
        }
    }
}
