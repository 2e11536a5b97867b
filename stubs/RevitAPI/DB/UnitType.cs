// Stand-in for the host's Autodesk.Revit.DB.UnitType and UnitSymbolType (RevitAPI).
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Only a few of Revit's members.
    /// </summary>
    public enum UnitType
    {
        UT_Undefined = -2,
        UT_Custom = -1,
        UT_Length = 0,
        UT_Area = 1,
        UT_Volume = 2,
        UT_Angle = 3,
        UT_Number = 4,
    }

    public enum UnitSymbolType
    {
        UST_NONE = 0,
        UST_M = 101,
        UST_CM = 102,
        UST_MM = 103,
        UST_FOOT_SINGLE_QUOTE = 104,
        UST_INCH_DOUBLE_QUOTE = 105,
        UST_M_SUP_2 = 110,
        UST_M_SUP_3 = 111,
        UST_DEGREE_SYMBOL = 120,
    }
}
