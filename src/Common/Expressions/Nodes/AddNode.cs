namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents the addition or string concatenation, a + b.
    /// </summary>
    internal sealed class AddNode : ArithmeticNode
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="AddNode" /> class.
        /// </summary>
        public AddNode(Node leftNode, Node rightNode)
            : base(leftNode, rightNode)
        {
        }

        /// <inheritdoc />
        protected override string OperatorSymbols
        {
            get
            {
                return "+";
            }
        }

        /// <inheritdoc />
        public override object Evaluate(params object[] variables)
        {
            object left = this.LeftNode.Evaluate(variables);
            object right = this.RightNode.Evaluate(variables);

            // A string on either side makes + a concatenation, where null counts as "" ("a" + 1 is "a1").
            if (left is string || right is string)
            {
                return string.Concat(left, right);
            }

            return this.Compute(left, right);
        }

        /// <inheritdoc />
        protected override long Compute(long left, long right)
        {
            return unchecked(left + right);
        }

        /// <inheritdoc />
        protected override double Compute(double left, double right)
        {
            return left + right;
        }

        /// <inheritdoc />
        protected override decimal Compute(decimal left, decimal right)
        {
            return left + right;
        }
    }
}
