/*
 * Splits characters from a TextReader into Number, Word, String and Symbol tokens on demand. The
 * kind is decided from the first character, and reading continues with one character of lookahead
 * through Peek. The last character read is held in ch and the text being built in tokenValue,
 * which is reset for each token. Whitespace is skipped at construction and after every token, so a
 * pending character always starts a new token. ReadNextToken returns null once the reader is
 * exhausted.
 */
using System;

namespace Common.Expressions
{
	using System.IO;
	using System.Text;

	/// <summary>
	///     Represents a tokenizer.
	/// </summary>
	public sealed class Tokenizer : IDisposable
    {
        private readonly TextReader textReader;
        private readonly StringBuilder tokenValue;
        private char ch;

        /// <summary>
        ///     Initializes a new instance of the <see cref="Tokenizer" /> class.
        /// </summary>
        /// <param name="textReader">
        ///     The text reader.
        /// </param>
        public Tokenizer(TextReader textReader)
        {
            this.textReader = textReader;
            this.tokenValue = new StringBuilder();
            // Skipping leading whitespace here lets HasMoreTokens report false for input made only
            // of spaces.
            this.SkipSpaces();
        }

        private bool HasMoreTokens
        {
            get
            {
                // Trailing whitespace is always skipped after a token, so any remaining character
                // marks the start of another token.
                return this.textReader.Peek() != -1;
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            this.textReader.Dispose();
        }

        /// <summary>
        ///     Reads the next token.
        /// </summary>
        /// <returns>
        ///     The <see cref="Token" />.
        /// </returns>
        public Token ReadNextToken()
        {
            if (!this.HasMoreTokens)
            {
                return null;
            }

            // Consumes the token's first character and starts a fresh buffer with it. The kind
            // checks below then look at that character.
            this.ReadNext();
            this.tokenValue.Length = 0;
            this.tokenValue.Append(this.ch);

            Token token;

            // Numbers
            if (char.IsDigit(this.ch) || this.ch == '.')
            {
                token = this.ReadNumber();
            }

            // Words
            else if (char.IsLetter(this.ch))
            {
                token = this.ReadWord();
            }

            // String Literals
            else if (this.ch == '"')
            {
                token = this.ReadString();
            }

            else
            {
                token = this.ReadSymbol();
            }

            this.SkipSpaces();

            return token;
        }

        private static bool IsParenthesis(char ch)
        {
            return ch == '(' || ch == ')' || ch == '{' || ch == '}';
        }

        /// <summary>
        ///     Reads the next character.
        /// </summary>
        private void ReadNext()
        {
            this.ch = (char)this.textReader.Read();
        }

        /// <summary>
        ///     Skips one or more spaces.
        /// </summary>
        private void SkipSpaces()
        {
            while (this.HasMoreTokens && char.IsWhiteSpace((char)this.textReader.Peek()))
            {
                this.ReadNext();
            }
        }

        private Token ReadNumber()
        {
            char peek = (char)this.textReader.Peek();
            // Letters are taken too, so "0x1F", "10L" and "1.5e3" stay whole. A signed exponent
            // splits at the sign, so "1e-3" gives "1e", "-" and "3".
            while (this.HasMoreTokens && (char.IsLetterOrDigit(peek) || peek == '.'))
            {
                this.ReadNext();
                this.tokenValue.Append(this.ch);
                peek = (char)this.textReader.Peek();
            }

            return new Token(TokenType.Number, this.tokenValue.ToString());
        }

        private Token ReadString()
        {
            // Drops the opening quote that ReadNextToken put in the buffer.
            this.tokenValue.Length = 0;

            this.ReadNext();
            // The loop also stops when nothing follows ch. If input ends before a closing quote,
            // ch is then not '"' and the check below throws.
            while (this.HasMoreTokens && this.ch != '"')
            {
                // Escaped char
                if (this.ch == '\\')
                {
                    this.ReadNext();
                    switch (this.ch)
                    {
                        case '\'':
                            this.tokenValue.Append("'");
                            break;
                        case '"':
                            this.tokenValue.Append("\"");
                            break;
                        case '\\':
                            this.tokenValue.Append("\\");
                            break;
                        case '0':
                            this.tokenValue.Append("\0");
                            break;
                        case 'a':
                            this.tokenValue.Append("\a");
                            break;
                        case 'b':
                            this.tokenValue.Append("\b");
                            break;
                        case 'f':
                            this.tokenValue.Append("\f");
                            break;
                        case 'n':
                            this.tokenValue.Append("\n");
                            break;
                        case 'r':
                            this.tokenValue.Append("\r");
                            break;
                        case 't':
                            this.tokenValue.Append("\t");
                            break;
                        case 'v':
                            this.tokenValue.Append("\v");
                            break;
                        default:
                            throw new ParseException("Unrecognized escape sequence.");
                    }
                }
                else
                {
                    this.tokenValue.Append(this.ch);
                }

                this.ReadNext();
            }

            if (this.ch != '"')
            {
                throw new ParseException("Unterminated string literal.");
            }

            return new Token(TokenType.String, this.tokenValue.ToString());
        }

        /// <summary>
        ///     Read a word which consists of a string of letters.
        /// </summary>
        /// <returns>
        ///     The word token.
        /// </returns>
        private Token ReadWord()
        {
            char peek = (char)this.textReader.Peek();
            // A word ends only at whitespace or a Unicode punctuation character. Math symbols such
            // as '+', '=', '<' and '|' are not punctuation, so "null==x" is read as one word.
            while (this.HasMoreTokens && (!char.IsWhiteSpace(peek) && !char.IsPunctuation(peek)))
            {
                this.ReadNext();
                this.tokenValue.Append(this.ch);
                peek = (char)this.textReader.Peek();
            }

            return new Token(TokenType.Word, this.tokenValue.ToString());
        }

        private Token ReadSymbol()
        {
            char peek = (char)this.textReader.Peek();
            // Consecutive operator characters merge into one symbol, so "a==-1" yields "==-". A
            // bracket or brace is always its own one-character token, because reading stops when
            // ch or the next character is one.
            while (this.HasMoreTokens && !IsParenthesis(this.ch) && (!char.IsWhiteSpace(peek) && !char.IsLetterOrDigit(peek) && !IsParenthesis(peek) && peek != '"'))
            {
                this.ReadNext();
                this.tokenValue.Append(this.ch);
                peek = (char)this.textReader.Peek();
            }

            return new Token(TokenType.Symbol, this.tokenValue.ToString());
        }
    }
}
