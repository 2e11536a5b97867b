namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents a shift operator: &lt;&lt; &gt;&gt;.
    /// </summary>
    internal abstract class ShiftNode : BinaryNode
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ShiftNode" /> class.
        /// </summary>
        protected ShiftNode(Node leftNode, Node rightNode)
            : base(leftNode, rightNode)
        {
        }

        /// <inheritdoc />
        public override object Evaluate(params object[] variables)
        {
            object left = this.LeftNode.Evaluate(variables);
            object right = this.RightNode.Evaluate(variables);
            if (left == null || right == null)
            {
                return null;
            }

            // As in C#: the value is an Int32 (Byte and Int16 widen) or an Int64, the count an Int32
            // or narrower; the count is masked to the width of the value (1 << 33 is 2).
            NodeValueType valueType = Promote(left, this.OperatorSymbols);
            NodeValueType countType = GetValueType(right);
            if (!IsIntegral(valueType) || !IsIntegral(countType) || countType == NodeValueType.Int64)
            {
                throw OperandError(this.OperatorSymbols, left, right);
            }

            int count = (int)ConvertTo(right, NodeValueType.Int32);
            if (valueType == NodeValueType.Int32)
            {
                return this.Shift((int)ConvertTo(left, NodeValueType.Int32), count);
            }

            return this.Shift((long)left, count);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "(" + this.LeftNode + " " + this.OperatorSymbols + " " + this.RightNode + ")";
        }

        /// <summary>
        ///     Shifts an Int32 value.
        /// </summary>
        protected abstract int Shift(int value, int count);

        /// <summary>
        ///     Shifts an Int64 value.
        /// </summary>
        protected abstract long Shift(long value, int count);
    }
}
