namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents the conditional operator, c ? a : b.
    /// </summary>
    internal sealed class TernaryConditionalNode : Node
    {
        private readonly Node conditionNode;
        private readonly Node trueNode;
        private readonly Node falseNode;

        /// <summary>
        ///     Initializes a new instance of the <see cref="TernaryConditionalNode" /> class.
        /// </summary>
        /// <param name="conditionNode">
        ///     The condition node.
        /// </param>
        /// <param name="trueNode">
        ///     The node evaluated when the condition is true.
        /// </param>
        /// <param name="falseNode">
        ///     The node evaluated when the condition is false.
        /// </param>
        public TernaryConditionalNode(Node conditionNode, Node trueNode, Node falseNode)
        {
            this.conditionNode = conditionNode;
            this.trueNode = trueNode;
            this.falseNode = falseNode;
        }

        /// <inheritdoc />
        public override object Evaluate(params object[] variables)
        {
            // Only the chosen branch is evaluated.
            if (ToBoolean(this.conditionNode.Evaluate(variables), "?:"))
            {
                return this.trueNode.Evaluate(variables);
            }

            return this.falseNode.Evaluate(variables);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "(" + this.conditionNode + " ? " + this.trueNode + " : " + this.falseNode + ")";
        }
    }
}
