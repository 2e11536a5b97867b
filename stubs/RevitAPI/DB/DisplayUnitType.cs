// Stand-in for the host's Autodesk.Revit.DB.DisplayUnitType (RevitAPI).
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Revit's enum has many more units than these.
    /// </summary>
    public enum DisplayUnitType
    {
        DUT_UNDEFINED = -2,
        DUT_CUSTOM = -1,
        DUT_METERS = 0,
        DUT_CENTIMETERS = 1,
        DUT_MILLIMETERS = 2,
        DUT_DECIMAL_FEET = 3,
        DUT_DECIMAL_INCHES = 5,
        DUT_DECIMAL_DEGREES = 14,
        DUT_RADIANS = 88,
    }
}
