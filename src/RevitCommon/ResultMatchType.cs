/*
 * Picks whether All or Any results must match; All is zero, the default.
 */
namespace RevitCommon
{
    public enum ResultMatchType
    {
        All,
        Any
    }
}
