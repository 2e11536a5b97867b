namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents the right shift (arithmetic: the sign bit is kept), a &gt;&gt; b.
    /// </summary>
    internal sealed class ShiftRightNode : ShiftNode
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ShiftRightNode" /> class.
        /// </summary>
        public ShiftRightNode(Node leftNode, Node rightNode)
            : base(leftNode, rightNode)
        {
        }

        /// <inheritdoc />
        protected override string OperatorSymbols
        {
            get
            {
                return ">>";
            }
        }

        /// <inheritdoc />
        protected override int Shift(int value, int count)
        {
            return value >> count;
        }

        /// <inheritdoc />
        protected override long Shift(long value, int count)
        {
            return value >> count;
        }
    }
}
