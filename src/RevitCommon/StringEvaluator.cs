/*
 * Eight string tests, from prefix, substring and suffix checks to ordering comparisons.
 */
namespace RevitCommon
{
    public enum StringEvaluator
    {
        BeginsWith,
        Contains,
        EndsWith,
        Equals,
        Greater,
        GreaterOrEqual,
        Less,
        LessOrEqual
    }
}
