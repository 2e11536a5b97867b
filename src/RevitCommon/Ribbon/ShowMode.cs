/*
 * Bit flags that combine, so Project | Family gives 3, meaning both, and None is 0.
 */
using System;

namespace RevitCommon.Ribbon
{
    [Flags]
    public enum ShowMode
    {
        None = 0,
        Project = 1,
        Family = 2,
    }
}
