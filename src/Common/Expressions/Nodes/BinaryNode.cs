namespace Common.Expressions.Nodes
{
	/// <summary>
	///     Represents a binary node.
	/// </summary>
	internal abstract class BinaryNode : Node
    {
        /// <summary>
        /// Base for two-operand nodes. Both children are set once in the constructor and cannot be
        /// replaced afterwards.
        /// </summary>
        private readonly Node leftNode;
        private readonly Node rightNode;

        /// <summary>
        ///     Initializes a new instance of the <see cref="BinaryNode" /> class.
        /// </summary>
        /// <param name="leftNode">
        ///     The left node.
        /// </param>
        /// <param name="rightNode">
        ///     The right node.
        /// </param>
        protected BinaryNode(Node leftNode, Node rightNode)
        {
            this.leftNode = leftNode;
            this.rightNode = rightNode;
        }

        /// <summary>
        ///     Gets the symbols used as operators.
        /// </summary>
        protected abstract string OperatorSymbols { get; }

        /// <summary>
        ///     Gets the left node.
        /// </summary>
        public Node LeftNode
        {
            get
            {
                return this.leftNode;
            }
        }

        /// <summary>
        ///     Gets the right node.
        /// </summary>
        public Node RightNode
        {
            get
            {
                return this.rightNode;
            }
        }
    }
}
