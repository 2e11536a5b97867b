namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents a type cast such as (int)x.
    /// </summary>
    internal sealed class CastNode : UnaryNode
    {
        /// <summary>
        /// The target type; the parser gives String, Boolean or a numeric type.
        /// </summary>
        private readonly NodeValueType valueType;

        /// <summary>
        ///     Initializes a new instance of the <see cref="CastNode" /> class.
        /// </summary>
        /// <param name="node">
        ///     The operand node.
        /// </param>
        /// <param name="valueType">
        ///     The type to cast to.
        /// </param>
        public CastNode(Node node, NodeValueType valueType)
            : base(node)
        {
            this.valueType = valueType;
        }

        /// <summary>
        ///     Gets the type to cast to.
        /// </summary>
        public NodeValueType ValueType
        {
            get
            {
                return this.valueType;
            }
        }

        /// <inheritdoc />
        protected override string OperatorSymbols
        {
            get
            {
                return "(" + this.valueType + ")";
            }
        }

        /// <inheritdoc />
        public override object Evaluate(params object[] variables)
        {
            // As in C#: (int)2.9 is 2, (byte)300 is 44, (string)null is null.
            return ConvertTo(this.Node.Evaluate(variables), this.valueType);
        }
    }
}
