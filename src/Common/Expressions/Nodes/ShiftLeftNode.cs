namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents the left shift, a &lt;&lt; b.
    /// </summary>
    internal sealed class ShiftLeftNode : ShiftNode
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ShiftLeftNode" /> class.
        /// </summary>
        public ShiftLeftNode(Node leftNode, Node rightNode)
            : base(leftNode, rightNode)
        {
        }

        /// <inheritdoc />
        protected override string OperatorSymbols
        {
            get
            {
                return "<<";
            }
        }

        /// <inheritdoc />
        protected override int Shift(int value, int count)
        {
            return value << count;
        }

        /// <inheritdoc />
        protected override long Shift(long value, int count)
        {
            return value << count;
        }
    }
}
