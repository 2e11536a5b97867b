using System;
using System.Globalization;

namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents a literal: a number, a string, true or false.
    /// </summary>
    /// <typeparam name="T">
    ///     The type of the literal.
    /// </typeparam>
    internal sealed class ConstantNode<T> : Node
    {
        private readonly T value;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ConstantNode{T}" /> class.
        /// </summary>
        /// <param name="value">
        ///     The value.
        /// </param>
        public ConstantNode(T value)
        {
            this.value = value;
        }

        /// <summary>
        ///     Gets the value.
        /// </summary>
        public T Value
        {
            get
            {
                return this.value;
            }
        }

        /// <inheritdoc />
        public override object Evaluate(params object[] variables)
        {
            return this.value;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            object boxed = this.value;
            if (boxed is string)
            {
                return "\"" + ((string)boxed).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
            }

            if (boxed is bool)
            {
                return (bool)boxed ? "true" : "false";
            }

            return Convert.ToString(boxed, CultureInfo.InvariantCulture);
        }
    }
}
