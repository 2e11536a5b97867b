namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents the subtraction, a - b.
    /// </summary>
    internal sealed class SubtractNode : ArithmeticNode
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="SubtractNode" /> class.
        /// </summary>
        public SubtractNode(Node leftNode, Node rightNode)
            : base(leftNode, rightNode)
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
        protected override long Compute(long left, long right)
        {
            return unchecked(left - right);
        }

        /// <inheritdoc />
        protected override double Compute(double left, double right)
        {
            return left - right;
        }

        /// <inheritdoc />
        protected override decimal Compute(decimal left, decimal right)
        {
            return left - right;
        }
    }
}
