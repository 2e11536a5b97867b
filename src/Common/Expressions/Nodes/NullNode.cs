namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents the null literal. It holds no state, so one instance serves every use.
    /// </summary>
    internal sealed class NullNode : Node
    {
        /// <summary>
        ///     The single instance.
        /// </summary>
        public static readonly NullNode Instance = new NullNode();

        private NullNode()
        {
        }

        /// <inheritdoc />
        public override object Evaluate(params object[] variables)
        {
            return null;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "null";
        }
    }
}
