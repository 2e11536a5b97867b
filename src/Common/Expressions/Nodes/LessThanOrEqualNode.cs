namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents the less than or equal operator, a &lt;= b.
    /// </summary>
    internal sealed class LessThanOrEqualNode : RelationalNode
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="LessThanOrEqualNode" /> class.
        /// </summary>
        public LessThanOrEqualNode(Node leftNode, Node rightNode)
            : base(leftNode, rightNode)
        {
        }

        /// <inheritdoc />
        protected override string OperatorSymbols
        {
            get
            {
                return "<=";
            }
        }

        /// <inheritdoc />
        protected override bool Compare(int comparison)
        {
            return comparison <= 0;
        }
    }
}
