namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents the greater than or equal operator, a &gt;= b.
    /// </summary>
    internal sealed class GreaterThanOrEqualNode : RelationalNode
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="GreaterThanOrEqualNode" /> class.
        /// </summary>
        public GreaterThanOrEqualNode(Node leftNode, Node rightNode)
            : base(leftNode, rightNode)
        {
        }

        /// <inheritdoc />
        protected override string OperatorSymbols
        {
            get
            {
                return ">=";
            }
        }

        /// <inheritdoc />
        protected override bool Compare(int comparison)
        {
            return comparison >= 0;
        }
    }
}
