/*
 * Revit-side contracts. They cover a filter predicate over wrapped elements and its named form
 * tagged with a FilterType, and a wrapper exposing an element's id, names, level, offset and
 * validity. They also cover a jig drawer that is given positions and stopped, and a cross-section
 * with shape, centre and orientation vectors.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace RevitCommon
{
    public interface IFilter
    {
        bool Filter(ElemWrap elemWrap);
    }

    public interface IElemFilter : IFilter
    {
        /// <summary>
        /// One of the five FilterType levels: group, category, family, symbol or level.
        /// </summary>
        FilterType FilterType { get; }

        string Name { get; }
    }

    public interface IElemWrap
    {
        ElementId Id { get; }

        Element Elem { get; }

        string Name { get; }

        string CategoryName { get; }

        string FamilyName { get; }

        string SymbolName { get; }

        string LevelName { get; }

        double Offset { get; }

        bool IsValid { get; }
    }

    public interface IJigDraw
    {
        void OnUpdatePosition(XYZ position);

        void OnStop();

        View View { get; }

        double Angle { get; set; }

        XYZ BasePoint { get; set; }

        XYZ Offset { get; set; }
    }

    /// <summary>
    /// ICloneable.Clone returns object, so callers must cast the copy back to ISection.
    /// </summary>
    public interface ISection : ICloneable
    {
        DuctShape Shape { get; }

        XYZ Center { get; set; }

        XYZ NormalDirection { get; set; }

        XYZ TopDirection { get; set; }

        bool IsLongitudinal();

        double GetRollAngle();

        void SetRollAngle(double angle);

        double GetRegularWidth();

        double GetRegularHeight();

        double GetArea();

        Tuple<double, double, double, double, double> GetSectionSizeOn(XYZ vector1, XYZ vector2);

        CurveLoop GetCurveLoop();

        /// <summary>
        /// expand is optional and defaults to 0 when omitted.
        /// </summary>
        CurveLoop GetRegularCurveLoop(double expand = 0d);
    }
}
