namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents the inequality operator, a != b: the negation of ==.
    /// </summary>
    internal sealed class InequalityNode : EqualityNode
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="InequalityNode" /> class.
        /// </summary>
        public InequalityNode(Node leftNode, Node rightNode)
            : base(leftNode, rightNode)
        {
        }

        /// <inheritdoc />
        protected override string OperatorSymbols
        {
            get
            {
                return "!=";
            }
        }

        /// <inheritdoc />
        public override object Evaluate(params object[] variables)
        {
            return !this.AreEqual(this.LeftNode.Evaluate(variables), this.RightNode.Evaluate(variables));
        }
    }
}
