namespace Common.Expressions
{
	using System;

	/// <summary>
	///     Represents a token.
	/// </summary>
	public sealed class Token
    {
        /// <summary>
        /// Immutable pair of kind and text. For String tokens the text is the unescaped content
        /// without the quotes.
        /// </summary>
        private readonly TokenType type;
        private readonly string value;

        /// <summary>
        ///     Initializes a new instance of the <see cref="Token" /> class.
        /// </summary>
        /// <param name="type">
        ///     The type.
        /// </param>
        /// <param name="value">
        ///     The value.
        /// </param>
        public Token(TokenType type, string value)
        {
            this.type = type;
            this.value = value;
        }

        /// <summary>
        ///     Gets the type of token.
        /// </summary>
        public TokenType Type
        {
            get
            {
                return this.type;
            }
        }

        /// <summary>
        ///     Gets the token value.
        /// </summary>
        public string Value
        {
            get
            {
                return this.value;
            }
        }

        /// <summary>
        ///     Checks whether the type and the value of this token are the given type and value.
        /// </summary>
        /// <param name="tokenType">
        ///     The token type.
        /// </param>
        /// <param name="value">
        ///     The token value.
        /// </param>
        /// <returns>
        ///     true if the type and value is that of this token; otherwise, false.
        /// </returns>
        public bool Equals(TokenType tokenType, string value)
        {
            // Overload, not an override of object.Equals. Type and text must both match,
            // ordinally, so 'True' does not equal 'true'.
            return this.Type == tokenType && string.Equals(this.Value, value, StringComparison.Ordinal);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // Gives text such as "Symbol: '<='".
            return this.Type + ": '" + this.Value + "'";
        }
    }
}
