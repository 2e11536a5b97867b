namespace Common.Syntax
{
    /// <summary>
    ///     词法分析得到的词
    /// </summary>
    /// <typeparam name="T">词类型</typeparam>
    public class Token<T> where T : struct
    {
        /// <summary>
        ///     构造词
        /// </summary>
        /// <param name="type">词类型</param>
        /// <param name="value">词在源代码中的文本</param>
        /// <param name="position">词在源代码中的起始位置（从 0 开始）</param>
        public Token(T type, string value, int position)
        {
            Type = type;
            Value = value;
            Position = position;
        }

        /// <summary>
        ///     词类型
        /// </summary>
        public T Type { get; }

        /// <summary>
        ///     词的文本
        /// </summary>
        public string Value { get; }

        /// <summary>
        ///     词在源代码中的起始位置（从 0 开始）
        /// </summary>
        public int Position { get; }

        /// <summary>
        ///     形如 "Symbol: '&lt;='" 的文本
        /// </summary>
        public override string ToString()
        {
            return Type + ": '" + Value + "'";
        }
    }
}
