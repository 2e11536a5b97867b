/*
 * The four basic arithmetic operators; Addition is zero, the default.
 */
namespace UiCommon
{
    public enum ArithmeticOperator
    {
        Addition,
        Subtraction,
        Multiplication,
        Division
    }
}
