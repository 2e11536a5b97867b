/*
 * Names the four categories a token can take: symbol, number, string or word.
 */
using Common.Syntax;

namespace Common.Expressions
{
    public enum TokenType
    {
        Symbol,
        Number,
        String,
        Word
    }
}
