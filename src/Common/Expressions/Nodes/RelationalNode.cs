using System;

namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents a relational operator: &lt; &gt; &lt;= &gt;=.
    /// </summary>
    internal abstract class RelationalNode : BinaryNode
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="RelationalNode" /> class.
        /// </summary>
        protected RelationalNode(Node leftNode, Node rightNode)
            : base(leftNode, rightNode)
        {
        }

        /// <inheritdoc />
        public override object Evaluate(params object[] variables)
        {
            object left = this.LeftNode.Evaluate(variables);
            object right = this.RightNode.Evaluate(variables);

            // As the lifted operators of C#: a comparison with null, or with NaN, is false.
            if (left == null || right == null)
            {
                return false;
            }

            NodeValueType valueType = Promote(left, right, this.OperatorSymbols);
            object leftValue = ConvertTo(left, valueType);
            object rightValue = ConvertTo(right, valueType);
            if (IsNaN(leftValue) || IsNaN(rightValue))
            {
                return false;
            }

            return this.Compare(((IComparable)leftValue).CompareTo(rightValue));
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "(" + this.LeftNode + " " + this.OperatorSymbols + " " + this.RightNode + ")";
        }

        /// <summary>
        ///     Tells whether the order of the operands satisfies the operator.
        /// </summary>
        /// <param name="comparison">
        ///     Less than 0 when left &lt; right, 0 when they are equal, greater than 0 otherwise.
        /// </param>
        protected abstract bool Compare(int comparison);

        private static bool IsNaN(object value)
        {
            return (value is double && double.IsNaN((double)value)) || (value is float && float.IsNaN((float)value));
        }
    }
}
