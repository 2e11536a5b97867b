/*
 * Names four sides as front, back, left and right; the Obsolete attribute turns each use into a
 * compiler warning.
 */
using System;

namespace RevitCommon
{
    [Obsolete("迁移")]
    internal enum ProjSideLine
    {
        Front,
        Back,
        Left,
        Right
    }
}
