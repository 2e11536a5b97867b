/*
 * Value kinds for expression nodes: Unknown, general reference or value types, and specific
 * primitive types.
 */
namespace Common.Expressions.Nodes
{
    public enum NodeValueType
    {
        Unknown,

        ReferenceType,

        ValueType,

        String,

        Boolean,

        Byte,

        Int16,

        Int32,

        Int64,

        Single,

        Double,

        Decimal
    }
}
