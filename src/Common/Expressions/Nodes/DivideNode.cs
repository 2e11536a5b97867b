namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents the division, a / b. Integral operands give the truncated quotient, and an
    ///     integral division by 0 throws DivideByZeroException.
    /// </summary>
    internal sealed class DivideNode : ArithmeticNode
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="DivideNode" /> class.
        /// </summary>
        public DivideNode(Node leftNode, Node rightNode)
            : base(leftNode, rightNode)
        {
        }

        /// <inheritdoc />
        protected override string OperatorSymbols
        {
            get
            {
                return "/";
            }
        }

        /// <inheritdoc />
        protected override long Compute(long left, long right)
        {
            return unchecked(left / right);
        }

        /// <inheritdoc />
        protected override double Compute(double left, double right)
        {
            return left / right;
        }

        /// <inheritdoc />
        protected override decimal Compute(decimal left, decimal right)
        {
            return left / right;
        }
    }
}
