namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents a logical operator that evaluates both sides: &amp; | ^. On Boolean operands
    ///     it is logical, on integral operands bitwise.
    /// </summary>
    internal abstract class LogicalNode : BinaryNode
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="LogicalNode" /> class.
        /// </summary>
        protected LogicalNode(Node leftNode, Node rightNode)
            : base(leftNode, rightNode)
        {
        }

        /// <inheritdoc />
        public override object Evaluate(params object[] variables)
        {
            // Unlike && and ||, both sides are always evaluated.
            object left = this.LeftNode.Evaluate(variables);
            object right = this.RightNode.Evaluate(variables);
            if (left == null || right == null)
            {
                return null;
            }

            if (left is bool && right is bool)
            {
                return this.Compute((bool)left, (bool)right);
            }

            NodeValueType valueType = Promote(left, right, this.OperatorSymbols);
            if (!IsIntegral(valueType))
            {
                throw OperandError(this.OperatorSymbols, left, right);
            }

            long value = this.Compute((long)ConvertTo(left, NodeValueType.Int64), (long)ConvertTo(right, NodeValueType.Int64));
            if (valueType == NodeValueType.Int32)
            {
                return unchecked((int)value);
            }

            return value;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "(" + this.LeftNode + " " + this.OperatorSymbols + " " + this.RightNode + ")";
        }

        /// <summary>
        ///     Computes the operator on Boolean values.
        /// </summary>
        protected abstract bool Compute(bool left, bool right);

        /// <summary>
        ///     Computes the operator on integral values, bit by bit.
        /// </summary>
        protected abstract long Compute(long left, long right);
    }
}
