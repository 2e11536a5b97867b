/*
 * Names four size kinds: insulation, outside, nominal and inside; Insulation is the default.
 */
namespace RevitCommon 
{
    public enum SizeType
    {
        Insulation,
        Outside,
        Nominal,
        Inside
    }
}
