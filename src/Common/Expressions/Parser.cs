/*
 * Turns a token stream into a tree of Node objects by recursive descent, with one method per
 * precedence level from ?? (loosest) down to unary operators and operands (tightest). Most levels
 * first call the next tighter level, then loop while the current token is one of their operators,
 * folding each into a left-leaning node. Every method shares a single lookahead token read from
 * the Tokenizer. A method inspects token, then calls ReadNextToken to consume it, and a null token
 * marks end of input. ParseExpression is the entry point and rejects anything left over after a
 * complete expression.
 */
using System;
using System.Globalization;

namespace Common.Expressions
{
	#region

	using Common.Expressions.Nodes;

	#endregion

	/// <summary>
	///     A parser for mathematical expressions.
	/// </summary>
	public sealed class Parser : IDisposable
    {
        /// <summary>
        /// The parser owns this tokenizer: Dispose passes straight through to it, and so to the
        /// TextReader the tokenizer wraps.
        /// </summary>
        private readonly Tokenizer tokenizer;
        /// <summary>
        /// The current, not yet consumed token. Every grammar method assumes it already holds the
        /// next token to look at, and null means the input is exhausted.
        /// </summary>
        private Token token;

        /// <summary>
        ///     Initializes a new instance of the <see cref="Parser" /> class.
        /// </summary>
        /// <param name="tokenizer">
        ///     The tokenizer.
        /// </param>
        public Parser(Tokenizer tokenizer)
        {
            this.tokenizer = tokenizer;
            // Primes the lookahead so the first grammar method finds a token waiting. Empty or
            // all-whitespace input leaves it null, and ParseExpression then throws "Unexpected end
            // of input."
            this.ReadNextToken();
        }

        private bool HasMoreTokens
        {
            get
            {
                // The tokenizer returns null once its reader has no more characters, so a null
                // token is the only end-of-input signal.
                return this.token != null;
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            this.tokenizer.Dispose();
        }

        /// <summary>
        ///     Parses a mathematical expression.
        /// </summary>
        /// <returns>
        ///     The expression.
        /// </returns>
        public Node ParseExpression()
        {
            Node result = this.OtherLogicalOperators();
            // A complete expression followed by more input is rejected. For "1 2", parsing stops
            // after 1 with token "2" still pending, so this throws "Unexpected input '2'".
            if (this.HasMoreTokens)
            {
                throw new ParseException("Unexpected input '" + this.token.Value + "'");
            }

            return result;
        }

        /// <summary>
        /// Ordinal, case-sensitive match against each candidate. "Int32" matches, but "int32" does
        /// not.
        /// </summary>
        private static bool ValueIsIn(string tokenValue, params string[] acceptableValues)
        {
            foreach (string value in acceptableValues)
            {
                if (string.Equals(value, tokenValue, StringComparison.Ordinal))
                {
                    return true;
                }
            }

            return false;
        }

        #region Grammar Rules

        /*
 	     * ??
 	     * */

        private Node OtherLogicalOperators()
        {
            // Lowest precedence level, so ?? binds looser than ?:. It is left-associative: a ?? b
            // ?? c becomes NullCoalescing(NullCoalescing(a, b), c).
            Node node = this.TernaryConditional();
            while (this.HasMoreTokens)
            {
                if (!this.token.Equals(TokenType.Symbol, "??"))
                {
                    break;
                }

                this.ReadNextToken();
                node = new NullCoalescingNode(node, this.TernaryConditional());
            }

            return node;
        }

        /*
 	     * ?:
 	     * */

        private Node TernaryConditional()
        {
            // The condition and both branches are parsed at the || level, so a ?? inside a branch
            // must be parenthesized. Because this loops, a ? b : c ? d : e is built as ((a ? b :
            // c) ? d : e), with the first ternary as the condition of the second.
            Node node = this.LogicalOr();
            while (this.HasMoreTokens)
            {
                if (!this.token.Equals(TokenType.Symbol, "?"))
                {
                    break;
                }

                this.ReadNextToken();

                // Parse the true node.
                Node trueNode = this.LogicalOr();

                // A '?' with no matching ':' fails here, either with "Unexpected input ..." or, at
                // end of input, "Unexpected end of input."
                this.ExpectToken(TokenType.Symbol, ":");

                // Parse the false node.
                Node falseNode = this.LogicalOr();

                node = new TernaryConditionalNode(node, trueNode, falseNode);
            }

            return node;
        }

        /*
         * ||
         * */

        private Node LogicalOr()
        {
            // Same loop shape as the levels below: a || b || c becomes
            // ConditionalOr(ConditionalOr(a, b), c).
            Node node = this.LogicalAndAlso();
            while (this.HasMoreTokens)
            {
                if (!this.token.Equals(TokenType.Symbol, "||"))
                {
                    break;
                }

                this.ReadNextToken();
                node = new ConditionalOrNode(node, this.LogicalAndAlso());
            }

            return node;
        }

        /*
         * &&
         * */

        private Node LogicalAndAlso()
        {
            // Sits below ||, so && binds tighter: a || b && c becomes ConditionalOr(a,
            // ConditionalAnd(b, c)).
            Node node = this.LogicalOrBitwise();
            while (this.HasMoreTokens)
            {
                if (!this.token.Equals(TokenType.Symbol, "&&"))
                {
                    break;
                }

                this.ReadNextToken();
                node = new ConditionalAndNode(node, this.LogicalOrBitwise());
            }

            return node;
        }

        /*
         * |
         * */

        private Node LogicalOrBitwise()
        {
            // The single-character operators nest as | above ^ above &, so a | b ^ c & d becomes
            // LogicalOr(a, LogicalXor(b, LogicalAnd(c, d))).
            Node node = this.LogicalXOrBitwise();
            while (this.HasMoreTokens)
            {
                if (!this.token.Equals(TokenType.Symbol, "|"))
                {
                    break;
                }

                this.ReadNextToken();
                node = new LogicalOrNode(node, this.LogicalXOrBitwise());
            }

            return node;
        }

        /*
         * ^
         * */

        private Node LogicalXOrBitwise()
        {
            Node node = this.LogicalAndBitwise();
            while (this.HasMoreTokens)
            {
                if (!this.token.Equals(TokenType.Symbol, "^"))
                {
                    break;
                }

                this.ReadNextToken();
                node = new LogicalXorNode(node, this.LogicalAndBitwise());
            }

            return node;
        }

        /*
         * &
         * */

        private Node LogicalAndBitwise()
        {
            Node node = this.EqualityAndInequality();
            while (this.HasMoreTokens)
            {
                if (!this.token.Equals(TokenType.Symbol, "&"))
                {
                    break;
                }

                this.ReadNextToken();
                node = new LogicalAndNode(node, this.EqualityAndInequality());
            }

            return node;
        }

        /*
         * == !=
         * */

        private Node EqualityAndInequality()
        {
            // == and != share one level and chain left to right: a == b != c becomes
            // Inequality(Equality(a, b), c).
            Node node = this.RelationalOperators();
            while (this.HasMoreTokens)
            {
                if (this.token.Equals(TokenType.Symbol, "=="))
                {
                    this.ReadNextToken();
                    node = new EqualityNode(node, this.RelationalOperators());
                }
                else if (this.token.Equals(TokenType.Symbol, "!="))
                {
                    this.ReadNextToken();
                    node = new InequalityNode(node, this.RelationalOperators());
                }
                else
                {
                    break;
                }
            }

            return node;
        }

        /*
         * < > <= >=
         * */

        private Node RelationalOperators()
        {
            // Unlike the other levels, this returns after the first comparison, so comparisons do
            // not chain. In a < b < c the second '<' is left unconsumed, every outer level stops
            // on it, and ParseExpression throws "Unexpected input '<'".
            Node node = this.ShiftOperators();
            while (this.HasMoreTokens)
            {
                if (this.token.Equals(TokenType.Symbol, "<="))
                {
                    this.ReadNextToken();
                    return new LessThanOrEqualNode(node, this.ShiftOperators());
                }

                if (this.token.Equals(TokenType.Symbol, "<"))
                {
                    this.ReadNextToken();
                    return new LessThanNode(node, this.ShiftOperators());
                }

                if (this.token.Equals(TokenType.Symbol, ">="))
                {
                    this.ReadNextToken();
                    return new GreaterThanOrEqualNode(node, this.ShiftOperators());
                }

                if (this.token.Equals(TokenType.Symbol, ">"))
                {
                    this.ReadNextToken();
                    return new GreaterThanNode(node, this.ShiftOperators());
                }

                break;
            }

            return node;
        }

        /*
         * << >>
         * */

        private Node ShiftOperators()
        {
            // << and >> share one level, left to right, binding looser than + and -: 1 << 2 + 3
            // becomes ShiftLeft(1, Add(2, 3)).
            Node node = this.AdditiveOperators();
            while (this.HasMoreTokens)
            {
                if (this.token.Equals(TokenType.Symbol, "<<"))
                {
                    this.ReadNextToken();
                    node = new ShiftLeftNode(node, this.AdditiveOperators());
                }
                else if (this.token.Equals(TokenType.Symbol, ">>"))
                {
                    this.ReadNextToken();
                    node = new ShiftRightNode(node, this.AdditiveOperators());
                }
                else
                {
                    break;
                }
            }

            return node;
        }

        /*
         * + -
         * */

        private Node AdditiveOperators()
        {
            // + and - share one level, left-associative: 5 - 2 - 1 becomes Subtract(Subtract(5,
            // 2), 1).
            Node node = this.MultiplicativeOperators();
            while (this.HasMoreTokens)
            {
                if (this.token.Equals(TokenType.Symbol, "+"))
                {
                    this.ReadNextToken();
                    node = new AddNode(node, this.MultiplicativeOperators());
                }
                else if (this.token.Equals(TokenType.Symbol, "-"))
                {
                    this.ReadNextToken();
                    node = new SubtractNode(node, this.MultiplicativeOperators());
                }
                else
                {
                    break;
                }
            }

            return node;
        }

        /*
         * * / %
         * */

        private Node MultiplicativeOperators()
        {
            // *, / and % share one level, left to right. The operands come from the unary level,
            // so -2 * 3 becomes Multiply(Negate(2), 3).
            Node node = this.PreUnaryOperators();
            while (this.HasMoreTokens)
            {
                if (this.token.Equals(TokenType.Symbol, "*"))
                {
                    this.ReadNextToken();
                    node = new MultiplyNode(node, this.PreUnaryOperators());
                }
                else if (this.token.Equals(TokenType.Symbol, "/"))
                {
                    this.ReadNextToken();
                    node = new DivideNode(node, this.PreUnaryOperators());
                }
                else if (this.token.Equals(TokenType.Symbol, "%"))
                {
                    this.ReadNextToken();
                    node = new ModulusNode(node, this.PreUnaryOperators());
                }
                else
                {
                    break;
                }
            }

            return node;
        }

        /*
         * - ! ~
         * */

        private Node PreUnaryOperators()
        {
            // A binary operator with nothing after it, as in "1 +", ends up here with a null token
            // and throws "Unexpected end of input."
            this.EnsureHasMoreTokens();
            if (this.token.Equals(TokenType.Symbol, "-"))
            {
                this.ReadNextToken();

                // Now the input index is on the first char after the '-' operator.
                return new NegateNode(this.ParseParanthesisAndOperand());
            }

            // Unary plus is consumed without building a node. The code then falls through to the
            // operand parser, so "+5" yields ConstantNode<int>(5).
            if (this.token.Equals(TokenType.Symbol, "+"))
            {
                this.ReadNextToken();
            }
            else if (this.token.Equals(TokenType.Symbol, "!"))
            {
                this.ReadNextToken();

                // Now the input index is on the first char after the '!' operator.
                return new NotNode(this.PreUnaryOperators());
            }
            else if (this.token.Equals(TokenType.Symbol, "~"))
            {
                this.ReadNextToken();

                // Now the input index is on the first char after the '~' operator.
                return new ComplementNode(this.PreUnaryOperators());
            }
            else if (this.token.Equals(TokenType.Word, "true"))
            {
                // true and false are turned into constants only here. A Word token that reaches
                // ParseKeyword instead must be null.
                this.ReadNextToken();
                return new ConstantNode<bool>(true);
            }
            else if (this.token.Equals(TokenType.Word, "false"))
            {
                this.ReadNextToken();
                return new ConstantNode<bool>(false);
            }

            return this.ParseParanthesisAndOperand();
        }

        /*
         * ( grouping )
         * */

        private Node ParseParanthesisAndOperand()
        {
            this.EnsureHasMoreTokens();
            // Dispatches on the token kind set by the tokenizer's first-character classification.
            switch (this.token.Type)
            {
                case TokenType.Number:
                    return this.ParseNumber();
                case TokenType.String:
                    // The tokenizer has already removed the quotes and resolved escapes, so the
                    // value is stored as is.
                    string value = this.token.Value;
                    this.ReadNextToken();
                    return new ConstantNode<string>(value);
                case TokenType.Word:
                    return this.ParseKeyword();
                case TokenType.Symbol:

                    // Note: Both '(' and '{' token will always be of symbol type because of the way the tokenizer works.
                    if (this.token.Value == "(")
                    {
                        this.ReadNextToken();

                        // Now the input index is on the first char after the '(' token.

                        // A word other than true, false or null right after '(' starts a type cast such as (int)x;
                        // anything else is a parenthesized expression such as (a+b)/2.
                        if (this.token.Type == TokenType.Word && !ValueIsIn(this.token.Value, "true", "false", "null"))
                        {
                            return this.ParseTypeCast();
                        }

                        // ParseParentheses restarts at the lowest precedence level, so any
                        // expression, including ?? and ?:, may appear inside.
                        return this.ParseParentheses();
                    }

                    if (this.token.Value == "{")
                    {
                        this.ReadNextToken();
                        // "{3}" becomes VariableNode(3). The contents must parse as an int, and
                        // the closing brace is required.
                        ConstantNode<int> modulusNode = this.ParsePositiveNumber();
                        this.ExpectToken(TokenType.Symbol, "}");
                        return new VariableNode(modulusNode.Value);
                    }

                    // Any other symbol where an operand is expected, such as ")" or "*" in "1 + *
                    // 2", lands here.
                    throw new ParseException("Expected an expression.");
            }

            return null;
        }

        /*
         * ( typecast )
         * */

        private CastNode ParseTypeCast()
        {
            // Each target type has three accepted spellings, compared ordinally and
            // case-sensitively. Any other word, including an identifier used as in (x + 1), is
            // reported as an invalid cast target.
            string type = this.token.Value;
            NodeValueType castResultValueType = NodeValueType.Unknown;
            if (ValueIsIn(type, "bool", "Boolean", "System.Boolean"))
            {
                castResultValueType = NodeValueType.Boolean;
            }
            else if (ValueIsIn(type, "string", "String", "System.String"))
            {
                castResultValueType = NodeValueType.String;
            }
            else if (ValueIsIn(type, "byte", "Byte", "System.Byte"))
            {
                castResultValueType = NodeValueType.Byte;
            }
            else if (ValueIsIn(type, "short", "Int16", "System.Int16"))
            {
                castResultValueType = NodeValueType.Int16;
            }
            else if (ValueIsIn(type, "int", "Int32", "System.Int32"))
            {
                castResultValueType = NodeValueType.Int32;
            }
            else if (ValueIsIn(type, "long", "Int64", "System.Int64"))
            {
                castResultValueType = NodeValueType.Int64;
            }
            else if (ValueIsIn(type, "float", "Single", "System.Single"))
            {
                castResultValueType = NodeValueType.Single;
            }
            else if (ValueIsIn(type, "double", "Double", "System.Double"))
            {
                castResultValueType = NodeValueType.Double;
            }
            else if (ValueIsIn(type, "decimal", "Decimal", "System.Decimal"))
            {
                castResultValueType = NodeValueType.Decimal;
            }
            else
            {
                throw new ParseException("Cannot cast to type '" + type + "'.");
            }

            // Consumes the type name, then requires the closing ')' of the cast.
            this.ReadNextToken();
            this.ExpectToken(TokenType.Symbol, ")");

            // The operand is parsed at the unary level, so a cast binds tighter than binary
            // operators: (int)2.5 + 1 becomes Add(Cast(2.5), 1).
            return new CastNode(this.PreUnaryOperators(), castResultValueType);
        }

        /*
         * ( grouping )
         * */

        private Node ParseParentheses()
        {
            // The ')' is required. "(1 + 2" throws "Unexpected end of input."
            Node node = this.OtherLogicalOperators();
            this.ExpectToken(TokenType.Symbol, ")");
            return node;
        }

        /*
         * Constants
         * */

        private Node ParseNumber()
        {
            // The hex check comes first because hex digits include d, e and f, which would
            // otherwise send "0x1F" to the real-number branch.
            string s = this.token.Value;

            // Look for hex number.
            if (s.StartsWith("0x", StringComparison.Ordinal))
            {
                return this.ParseHexNumber();
            }

            // Look for real number.
            if (s.IndexOfAny(new[] { '.', 'e', 'E', 'f', 'F', 'd', 'D', 'm', 'M' }) != -1)
            {
                return this.ParseRealNumber();
            }

            return this.ParseIntegerNumber();
        }

        private Node ParseHexNumber()
        {
            string s = this.token.Value;
            bool isLong = false;
            // A trailing l or L asks for a long. The Substring drops both the "0x" prefix and the
            // suffix, so "0x1FL" yields "1F", which is 31L.
            if (s[s.Length - 1] == 'l' || s[s.Length - 1] == 'L')
            {
                s = s.Substring(2, s.Length - 3);
                isLong = true;
            }
            else
            {
                s = s.Substring(2);
            }

            // Rejects "0x" and "0xL", which contain no digits.
            if (s.Length == 0)
            {
                throw new ParseException("Invalid number: " + this.token.Value);
            }

            foreach (var c in s)
            {
                // Accepts 0-9, a-f and A-F. Any other character, such as "0x1G", is reported as an
                // invalid number.
                if (!Uri.IsHexDigit(c))
                {
                    throw new ParseException("Invalid number: " + this.token.Value);
                }
            }

            this.ReadNextToken();
            if (isLong)
            {
                // Convert with base 16 reads the digits as a two's-complement bit pattern, so
                // "0xFFFFFFFF" becomes -1 as an int. More digits than fit the type raise
                // OverflowException from Convert, not ParseException.
                return new ConstantNode<long>(Convert.ToInt64(s, 16));
            }

            return new ConstantNode<int>(Convert.ToInt32(s, 16));
        }

        private Node ParseIntegerNumber()
        {
            string s = this.token.Value;
            bool isLong = false;
            // "42L" strips to "42" and is parsed as a long.
            if (s[s.Length - 1] == 'l' || s[s.Length - 1] == 'L')
            {
                s = s.Substring(0, s.Length - 1);
                isLong = true;
            }

            if (isLong)
            {
                long longValue;
                if (!long.TryParse(s, out longValue))
                {
                    throw new ParseException("Invalid number: " + this.token.Value);
                }

                this.ReadNextToken();
                return new ConstantNode<long>(longValue);
            }

            // Without a suffix the literal must fit an int. "3000000000" fails with "Invalid
            // number" rather than widening to long.
            return this.ParsePositiveNumber();
        }

        private Node ParseRealNumber()
        {
            string s = this.token.Value;
            // Double is the default, so a d/D suffix is simply stripped.
            RealNodeType type = RealNodeType.Double;
            if (s[s.Length - 1] == 'd' || s[s.Length - 1] == 'D')
            {
                s = s.Substring(0, s.Length - 1);
            }
            else if (s[s.Length - 1] == 'f' || s[s.Length - 1] == 'F')
            {
                s = s.Substring(0, s.Length - 1);
                type = RealNodeType.Single;
            }
            else if (s[s.Length - 1] == 'm' || s[s.Length - 1] == 'M')
            {
                s = s.Substring(0, s.Length - 1);
                type = RealNodeType.Decimal;
            }

            switch (type)
            {
                case RealNodeType.Double:
                    double doubleValue;
                    // InvariantCulture makes '.' the decimal separator whatever the current
                    // culture is.
                    if (!double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out doubleValue))
                    {
                        throw new ParseException("Invalid number: " + this.token.Value);
                    }

                    this.ReadNextToken();
                    return new ConstantNode<double>(doubleValue);
                case RealNodeType.Single:
                    float floatValue;
                    if (!float.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out floatValue))
                    {
                        throw new ParseException("Invalid number: " + this.token.Value);
                    }

                    this.ReadNextToken();
                    return new ConstantNode<float>(floatValue);
                case RealNodeType.Decimal:
                    decimal decimalValue;
                    // NumberStyles.Number does not allow an exponent, so "1e3m" is rejected, while
                    // "1e3" and "1e3f" parse.
                    if (!decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out decimalValue))
                    {
                        throw new ParseException("Invalid number: " + this.token.Value);
                    }

                    this.ReadNextToken();
                    return new ConstantNode<decimal>(decimalValue);
            }

            return null;
        }

        /// <summary>
        /// Shared by plain integer literals and by the {n} placeholder. It checks only that the
        /// text parses as an int under the default integer style, not the token kind, and returns
        /// the typed ConstantNode so the placeholder code can read Value.
        /// </summary>
        private ConstantNode<int> ParsePositiveNumber()
        {
            int value;
            if (!int.TryParse(this.token.Value, out value))
            {
                throw new ParseException("Invalid number: " + this.token.Value);
            }

            this.ReadNextToken();
            return new ConstantNode<int>(value);
        }

        /*
         * Keywords
         * */

        private Node ParseKeyword()
        {
            // Only null is accepted here. Because true and false are handled in PreUnaryOperators,
            // they reach this point only after a '-', and then throw like any other word.
            if (this.token.Equals(TokenType.Word, "null"))
            {
                this.ReadNextToken();
                return NullNode.Instance;
            }

            throw new ParseException("Unexpected input '" + this.token.Value + "'.");
        }

        #endregion

        #region Helper Methods

        private void ReadNextToken()
        {
            // Sets token to null at end of input, which HasMoreTokens relies on.
            this.token = this.tokenizer.ReadNextToken();
        }

        /// <summary>
        /// Consumes the token only on an exact type and ordinal value match. Otherwise the message
        /// names the offending token and then the expected value.
        /// </summary>
        private void ExpectToken(TokenType type, string value)
        {
            this.EnsureHasMoreTokens();
            if (!this.token.Equals(type, value))
            {
                throw new ParseException("Unexpected input '" + this.token.Value + "'." + "Expected '" + value + "'.");
            }

            // Move on to the next token.
            this.ReadNextToken();
        }

        private void EnsureHasMoreTokens()
        {
            if (!this.HasMoreTokens)
            {
                // Called before any member of token is read, so callers never dereference the null
                // end-of-input marker.
                throw new ParseException("Unexpected end of input.");
            }
        }

        #endregion

        /// <summary>
        /// The real literal type chosen from the suffix: f/F gives Single, m/M gives Decimal, and
        /// anything else gives Double.
        /// </summary>
        private enum RealNodeType
        {
            Single, 

            Double, 

            Decimal
        }
    }
}
