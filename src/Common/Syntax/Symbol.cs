namespace Common.Syntax
{
    /// <summary>
    ///     符号：词法分析时按文本匹配的固定词，如 "&lt;="、"&amp;&amp;"
    /// </summary>
    /// <typeparam name="T">词类型</typeparam>
    public class Symbol<T> where T : struct
    {
        /// <summary>
        ///     构造符号
        /// </summary>
        /// <param name="text">符号文本</param>
        /// <param name="type">匹配到此符号时得到的词类型</param>
        public Symbol(string text, T type)
        {
            Text = text;
            Type = type;
        }

        /// <summary>
        ///     符号文本
        /// </summary>
        public string Text { get; }

        /// <summary>
        ///     匹配到此符号时得到的词类型
        /// </summary>
        public T Type { get; }

        /// <inheritdoc />
        public override string ToString()
        {
            return Text;
        }
    }
}
