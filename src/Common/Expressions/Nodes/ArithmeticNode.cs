namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents a binary arithmetic operator: + - * / %.
    /// </summary>
    internal abstract class ArithmeticNode : BinaryNode
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ArithmeticNode" /> class.
        /// </summary>
        protected ArithmeticNode(Node leftNode, Node rightNode)
            : base(leftNode, rightNode)
        {
        }

        /// <inheritdoc />
        public override object Evaluate(params object[] variables)
        {
            return this.Compute(this.LeftNode.Evaluate(variables), this.RightNode.Evaluate(variables));
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "(" + this.LeftNode + " " + this.OperatorSymbols + " " + this.RightNode + ")";
        }

        /// <summary>
        ///     Computes in the type that C# promotes the operands to. Int32 is computed in Int64 and
        ///     wraps back (unchecked, as C# does by default); Single is computed in Double and rounded
        ///     back, which gives the same result.
        /// </summary>
        protected object Compute(object left, object right)
        {
            if (left == null || right == null)
            {
                return null;
            }

            NodeValueType valueType = Promote(left, right, this.OperatorSymbols);
            switch (valueType)
            {
                case NodeValueType.Int32:
                    return unchecked((int)this.Compute((long)ConvertTo(left, NodeValueType.Int64), (long)ConvertTo(right, NodeValueType.Int64)));
                case NodeValueType.Int64:
                    return this.Compute((long)ConvertTo(left, NodeValueType.Int64), (long)ConvertTo(right, NodeValueType.Int64));
                case NodeValueType.Single:
                    return (float)this.Compute((double)ConvertTo(left, NodeValueType.Double), (double)ConvertTo(right, NodeValueType.Double));
                case NodeValueType.Double:
                    return this.Compute((double)ConvertTo(left, NodeValueType.Double), (double)ConvertTo(right, NodeValueType.Double));
                default:
                    return this.Compute((decimal)ConvertTo(left, NodeValueType.Decimal), (decimal)ConvertTo(right, NodeValueType.Decimal));
            }
        }

        /// <summary>
        ///     Computes the operator on integral values.
        /// </summary>
        protected abstract long Compute(long left, long right);

        /// <summary>
        ///     Computes the operator on real values.
        /// </summary>
        protected abstract double Compute(double left, double right);

        /// <summary>
        ///     Computes the operator on decimal values.
        /// </summary>
        protected abstract decimal Compute(decimal left, decimal right);
    }
}
