using System.Collections.Generic;

namespace Common.Syntax
{
    /// <summary>
    ///     词法分析接口
    /// </summary>
    /// <typeparam name="T">词类型</typeparam>
    public interface ILexer<T> where T : struct
    {
        /// <summary>
        ///     添加符号
        /// </summary>
        void AddSymbol(Symbol<T> symbol);

        /// <summary>
        ///     获取词集合
        /// </summary>
        /// <param name="source">源代码</param>
        /// <returns>词</returns>
        IEnumerable<Token<T>> GetTokens(string source);
    }
}
