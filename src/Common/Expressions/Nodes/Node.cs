using System;
using System.Globalization;

namespace Common.Expressions.Nodes
{
    /// <summary>
    ///     Represents a node of an expression tree built by the <see cref="Parser" />.
    /// </summary>
    public abstract class Node
    {
        /// <summary>
        ///     Evaluates the node and, through it, the whole subtree below it.
        /// </summary>
        /// <param name="variables">
        ///     The values of the placeholders: variables[n] is the value of {n}.
        /// </param>
        /// <returns>
        ///     The value of the expression; null for the null literal and for an operator applied to
        ///     null (as the lifted operators of C# do).
        /// </returns>
        public abstract object Evaluate(params object[] variables);

        /// <summary>
        ///     Gets the type of a value computed by a node.
        /// </summary>
        /// <param name="value">
        ///     The value.
        /// </param>
        /// <returns>
        ///     The type; Unknown for null.
        /// </returns>
        protected static NodeValueType GetValueType(object value)
        {
            if (value == null)
            {
                return NodeValueType.Unknown;
            }

            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.String:
                    return NodeValueType.String;
                case TypeCode.Boolean:
                    return NodeValueType.Boolean;
                case TypeCode.Byte:
                    return NodeValueType.Byte;
                case TypeCode.Int16:
                    return NodeValueType.Int16;
                case TypeCode.Int32:
                    return NodeValueType.Int32;
                case TypeCode.Int64:
                    return NodeValueType.Int64;
                case TypeCode.Single:
                    return NodeValueType.Single;
                case TypeCode.Double:
                    return NodeValueType.Double;
                case TypeCode.Decimal:
                    return NodeValueType.Decimal;
            }

            return value.GetType().IsValueType ? NodeValueType.ValueType : NodeValueType.ReferenceType;
        }

        /// <summary>
        ///     Checks whether the type is one of the numeric types, Byte to Decimal.
        /// </summary>
        protected static bool IsNumeric(NodeValueType valueType)
        {
            return valueType >= NodeValueType.Byte && valueType <= NodeValueType.Decimal;
        }

        /// <summary>
        ///     Checks whether the type is one of the integral types, Byte to Int64.
        /// </summary>
        protected static bool IsIntegral(NodeValueType valueType)
        {
            return valueType >= NodeValueType.Byte && valueType <= NodeValueType.Int64;
        }

        /// <summary>
        ///     Gets the type in which a binary operator computes, as C# promotes the operands: Byte and
        ///     Int16 widen to Int32, otherwise the wider type wins. Decimal does not mix with Single or
        ///     Double.
        /// </summary>
        protected static NodeValueType Promote(object left, object right, string operatorSymbols)
        {
            NodeValueType leftType = GetValueType(left);
            NodeValueType rightType = GetValueType(right);
            if (!IsNumeric(leftType) || !IsNumeric(rightType))
            {
                throw OperandError(operatorSymbols, left, right);
            }

            if ((leftType == NodeValueType.Decimal && (rightType == NodeValueType.Single || rightType == NodeValueType.Double))
                || (rightType == NodeValueType.Decimal && (leftType == NodeValueType.Single || leftType == NodeValueType.Double)))
            {
                throw OperandError(operatorSymbols, left, right);
            }

            NodeValueType result = leftType > rightType ? leftType : rightType;
            return result < NodeValueType.Int32 ? NodeValueType.Int32 : result;
        }

        /// <summary>
        ///     Gets the type in which a unary operator computes: Byte and Int16 widen to Int32.
        /// </summary>
        protected static NodeValueType Promote(object operand, string operatorSymbols)
        {
            NodeValueType valueType = GetValueType(operand);
            if (!IsNumeric(valueType))
            {
                throw OperandError(operatorSymbols, operand);
            }

            return valueType < NodeValueType.Int32 ? NodeValueType.Int32 : valueType;
        }

        /// <summary>
        ///     Converts a value as an explicit C# cast does: a real number cast to an integral type is
        ///     truncated, and an integral value that does not fit wraps around.
        /// </summary>
        /// <param name="value">
        ///     The value.
        /// </param>
        /// <param name="valueType">
        ///     The target type: String, Boolean or a numeric type.
        /// </param>
        /// <returns>
        ///     The converted value.
        /// </returns>
        protected static object ConvertTo(object value, NodeValueType valueType)
        {
            NodeValueType sourceType = GetValueType(value);
            if (valueType == NodeValueType.String && (value == null || sourceType == NodeValueType.String))
            {
                return value;
            }

            if (valueType == NodeValueType.Boolean && sourceType == NodeValueType.Boolean)
            {
                return value;
            }

            if (IsNumeric(valueType) && IsNumeric(sourceType))
            {
                switch (valueType)
                {
                    case NodeValueType.Byte:
                        return unchecked((byte)ToInt64(value));
                    case NodeValueType.Int16:
                        return unchecked((short)ToInt64(value));
                    case NodeValueType.Int32:
                        return unchecked((int)ToInt64(value));
                    case NodeValueType.Int64:
                        return ToInt64(value);
                    case NodeValueType.Single:
                        return Convert.ToSingle(value, CultureInfo.InvariantCulture);
                    case NodeValueType.Double:
                        return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    case NodeValueType.Decimal:
                        return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                }
            }

            throw new InvalidCastException("Cannot cast '" + TypeName(value) + "' to '" + valueType + "'.");
        }

        /// <summary>
        ///     Reads an operand that must be a Boolean.
        /// </summary>
        protected static bool ToBoolean(object value, string operatorSymbols)
        {
            if (value is bool)
            {
                return (bool)value;
            }

            throw OperandError(operatorSymbols, value);
        }

        /// <summary>
        ///     Creates the error for operands that the operator does not accept.
        /// </summary>
        protected static InvalidOperationException OperandError(string operatorSymbols, object left, object right)
        {
            return new InvalidOperationException("Operator '" + operatorSymbols + "' cannot be applied to operands of type '" + TypeName(left) + "' and '" + TypeName(right) + "'.");
        }

        /// <summary>
        ///     Creates the error for an operand that the operator does not accept.
        /// </summary>
        protected static InvalidOperationException OperandError(string operatorSymbols, object operand)
        {
            return new InvalidOperationException("Operator '" + operatorSymbols + "' cannot be applied to operand of type '" + TypeName(operand) + "'.");
        }

        private static long ToInt64(object value)
        {
            // Truncates toward zero as a C# cast does, where Convert would round.
            if (value is float || value is double)
            {
                return unchecked((long)Convert.ToDouble(value, CultureInfo.InvariantCulture));
            }

            if (value is decimal)
            {
                return (long)(decimal)value;
            }

            return Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }

        private static string TypeName(object value)
        {
            return value == null ? "null" : value.GetType().Name;
        }
    }
}
