namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents the less than operator, a &lt; b.
    /// </summary>
    internal sealed class LessThanNode : RelationalNode
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="LessThanNode" /> class.
        /// </summary>
        public LessThanNode(Node leftNode, Node rightNode)
            : base(leftNode, rightNode)
        {
        }

        /// <inheritdoc />
        protected override string OperatorSymbols
        {
            get
            {
                return "<";
            }
        }

        /// <inheritdoc />
        protected override bool Compare(int comparison)
        {
            return comparison < 0;
        }
    }
}
