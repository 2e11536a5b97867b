using System;

namespace Common.Expressions
{
    /// <summary>
    ///     The exception thrown by the <see cref="Tokenizer" /> and the <see cref="Parser" /> when the
    ///     input is not a valid expression.
    /// </summary>
    [Serializable]
    public class ParseException : Exception
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ParseException" /> class.
        /// </summary>
        /// <param name="message">
        ///     The message that tells what is wrong in the input.
        /// </param>
        public ParseException(string message)
            : base(message)
        {
        }
    }
}
