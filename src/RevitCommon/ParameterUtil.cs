/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
using System.Runtime.CompilerServices;

namespace RevitCommon;

public class ParameterUtil
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ParameterUtil()
    {
    }
}
