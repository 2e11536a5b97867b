namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents the unary minus, -x.
    /// </summary>
    internal sealed class NegateNode : UnaryNode
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="NegateNode" /> class.
        /// </summary>
        /// <param name="node">
        ///     The operand node.
        /// </param>
        public NegateNode(Node node)
            : base(node)
        {
        }

        /// <inheritdoc />
        protected override string OperatorSymbols
        {
            get
            {
                return "-";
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

            // Byte and Int16 widen to Int32 first, so -(byte)1 is the int -1.
            NodeValueType valueType = Promote(value, this.OperatorSymbols);
            object operand = ConvertTo(value, valueType);
            switch (valueType)
            {
                case NodeValueType.Int32:
                    return unchecked(-(int)operand);
                case NodeValueType.Int64:
                    return unchecked(-(long)operand);
                case NodeValueType.Single:
                    return -(float)operand;
                case NodeValueType.Double:
                    return -(double)operand;
                default:
                    return -(decimal)operand;
            }
        }
    }
}
