/*
 * Shared Revit helper enums covering axes, bounding-box anchor points, filter levels, geometry
 * sources, insulation use and line-circle relations. They also cover MEP categories and families,
 * domains and numeric comparisons.
 */
using System;

namespace RevitCommon
{
    /// <summary>
    /// Declared Z, Y, X, so Z is 0 and the default.
    /// </summary>
    public enum AxisName
    {
        Z,

        Y,

        X
    }

    /// <summary>
    /// Center is 0 and the six single-axis extremes are 1 to 6. The eight corners follow with X
    /// toggling fastest, then Y, then Z, so a corner equals 7 + x + 2y + 4z, with 0 for Min and 1
    /// for Max. For example, MaxX_MaxY_MaxZ is 7 + 1 + 2 + 4 = 14.
    /// </summary>
    public enum BoxPosition
    {
        Center,

        MinX,

        MaxX,

        MinY,

        MaxY,

        MinZ,

        MaxZ,

        MinX_MinY_MinZ,

        MaxX_MinY_MinZ,

        MinX_MaxY_MinZ,

        MaxX_MaxY_MinZ,

        MinX_MinY_MaxZ,

        MaxX_MinY_MaxZ,

        MinX_MaxY_MaxZ,

        MaxX_MaxY_MaxZ
    }

    public enum FilterType
    {
        Group,

        Category,

        Family,

        Symbol,

        Level
    }

    public enum GeometrySource
    {
        None,

        GeoElement,

        GeoInstance
    }

    public enum InsulationUsage
    {
        WithInsulation,

        WithoutInsulation
    }

    public enum LineCircleRelation
    {
        Disjoint,

        Tangent,

        Intersecting
    }

    /// <summary>
    /// Flags: RegularMep is 1 + 4 + 32 + 64 = 101, which leaves out the flex, wire, insulation,
    /// lining and analytical connection bits.
    /// </summary>
    [Flags]
    public enum MepCategory
    {
        None = 0,

        Duct = 1,

        FlexDuct = 1 << 1,

        Pipe = 1 << 2,

        FlexPipe = 1 << 3,

        Wire = 1 << 4,

        CableTray = 1 << 5,

        Conduit = 1 << 6,

        DuctInsulation = 1 << 7,

        PipeInsulation = 1 << 8,

        DuctLining = 1 << 9,

        MepAnalyticalConnection = 1 << 10,

        RegularMep = Duct | Pipe | CableTray | Conduit
    }

    public enum MepFamily
    {
        Undefined,

        RoundDuct,

        OvalDuct,

        RectangularDuct,

        FlexDuctRound,

        FlexDuctRectangular,

        PipeTypes,

        FlexPipeTypes,

        CableTrayWithFittings,

        CableTrayWithoutFittings,

        ConduitWithFittings,

        ConduitWithoutFittings
    }

    /// <summary>
    /// Undefined is -1, so default(NorneRixDomain) is Mechanical (0), not Undefined.
    /// </summary>
    public enum NorneRixDomain
    {
        Undefined = -1,

        Mechanical = 0,

        Plumbing = 1,

        CableTray = 2,

        Conduit = 3,

        Electrical = 4
    }

    public enum NumericEvaluator
    {
        Equals,

        Greater,

        GreaterOrEqual,

        Less,

        LessOrEqual
    }
}
