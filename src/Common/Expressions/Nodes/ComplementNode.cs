namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents the bitwise complement, ~x.
    /// </summary>
    internal sealed class ComplementNode : UnaryNode
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ComplementNode" /> class.
        /// </summary>
        /// <param name="node">
        ///     The operand node.
        /// </param>
        public ComplementNode(Node node)
            : base(node)
        {
        }

        /// <inheritdoc />
        protected override string OperatorSymbols
        {
            get
            {
                return "~";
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

            NodeValueType valueType = Promote(value, this.OperatorSymbols);
            if (!IsIntegral(valueType))
            {
                throw OperandError(this.OperatorSymbols, value);
            }

            object operand = ConvertTo(value, valueType);
            if (valueType == NodeValueType.Int32)
            {
                return ~(int)operand;
            }

            return ~(long)operand;
        }
    }
}
