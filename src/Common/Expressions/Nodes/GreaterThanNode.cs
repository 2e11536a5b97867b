namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents the greater than operator, a &gt; b.
    /// </summary>
    internal sealed class GreaterThanNode : RelationalNode
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="GreaterThanNode" /> class.
        /// </summary>
        public GreaterThanNode(Node leftNode, Node rightNode)
            : base(leftNode, rightNode)
        {
        }

        /// <inheritdoc />
        protected override string OperatorSymbols
        {
            get
            {
                return ">";
            }
        }

        /// <inheritdoc />
        protected override bool Compare(int comparison)
        {
            return comparison > 0;
        }
    }
}
