using System;

namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents a numbered placeholder {n}; its value is given at evaluation.
    /// </summary>
    internal sealed class VariableNode : Node
    {
        private readonly int index;

        /// <summary>
        ///     Initializes a new instance of the <see cref="VariableNode" /> class.
        /// </summary>
        /// <param name="index">
        ///     The number n of the placeholder {n}.
        /// </param>
        public VariableNode(int index)
        {
            this.index = index;
        }

        /// <summary>
        ///     Gets the number of the placeholder.
        /// </summary>
        public int Index
        {
            get
            {
                return this.index;
            }
        }

        /// <inheritdoc />
        public override object Evaluate(params object[] variables)
        {
            if (variables == null || this.index < 0 || this.index >= variables.Length)
            {
                throw new ArgumentException("No value is given for the placeholder {" + this.index + "}.", nameof(variables));
            }

            return variables[this.index];
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "{" + this.index + "}";
        }
    }
}
