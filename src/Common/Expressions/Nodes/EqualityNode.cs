namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents the equality operator, a == b.
    /// </summary>
    internal class EqualityNode : BinaryNode
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="EqualityNode" /> class.
        /// </summary>
        public EqualityNode(Node leftNode, Node rightNode)
            : base(leftNode, rightNode)
        {
        }

        /// <inheritdoc />
        protected override string OperatorSymbols
        {
            get
            {
                return "==";
            }
        }

        /// <inheritdoc />
        public override object Evaluate(params object[] variables)
        {
            return this.AreEqual(this.LeftNode.Evaluate(variables), this.RightNode.Evaluate(variables));
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "(" + this.LeftNode + " " + this.OperatorSymbols + " " + this.RightNode + ")";
        }

        /// <summary>
        ///     Compares two values as C# == does: null equals only null, numbers compare by value
        ///     across their types (1 == 1.0 is true, NaN equals nothing), other values by Equals.
        /// </summary>
        protected bool AreEqual(object left, object right)
        {
            if (left == null || right == null)
            {
                return left == null && right == null;
            }

            if (IsNumeric(GetValueType(left)) && IsNumeric(GetValueType(right)))
            {
                NodeValueType valueType = Promote(left, right, this.OperatorSymbols);
                if (valueType == NodeValueType.Single || valueType == NodeValueType.Double)
                {
                    return (double)ConvertTo(left, NodeValueType.Double) == (double)ConvertTo(right, NodeValueType.Double);
                }

                return ConvertTo(left, valueType).Equals(ConvertTo(right, valueType));
            }

            return left.Equals(right);
        }
    }
}
