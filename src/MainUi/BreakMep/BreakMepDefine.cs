/*
 * Options for breaking MEP runs: one or two break points, which regular categories are included,
 * and where spacing is measured from.
 */
using System;
using System.ComponentModel;

namespace MainUi.BreakMep
{
    public enum BreakType
    {
        [Description("单点")]
        OnePoint,

        [Description("两点")]
        TwoPoint
    }

    /// <summary>
    /// Bits start at 1, so 0 has no name and means no category; combine several with |, for example
    /// Pipe | Duct is 3.
    /// </summary>
    [Flags]
    public enum RegularMepType
    {
        [Description("管道")]
        Pipe = 1,

        [Description("风管")]
        Duct = 1 << 1,

        [Description("桥架")]
        CableTray = 1 << 2,

        [Description("线管")]
        Conduit = 1 << 3
    }

    public enum SpacingAlign
    {
        [Description("中心点")]
        Center,

        [Description("较短侧")]
        Shorter,

        [Description("较长侧")]
        Longer
    }
}
