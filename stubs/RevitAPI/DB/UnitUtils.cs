// Stand-in for the host's Autodesk.Revit.DB.UnitUtils (RevitAPI): converts between display units and the
// internal units (feet, radians).
using System;

namespace Autodesk.Revit.DB
{
    public static class UnitUtils
    {
        /// <summary>How many of the unit make one internal unit (foot or radian).</summary>
        private static double PerInternalUnit(DisplayUnitType unit)
        {
            // Only these five length units and two angle units convert here, and any other display
            // unit throws, unlike RevitAPI, which also converts area, volume and other kinds of
            // units.
            switch (unit)
            {
                case DisplayUnitType.DUT_METERS: return 0.3048;
                case DisplayUnitType.DUT_CENTIMETERS: return 30.48;
                case DisplayUnitType.DUT_MILLIMETERS: return 304.8;
                case DisplayUnitType.DUT_DECIMAL_FEET: return 1.0;
                case DisplayUnitType.DUT_DECIMAL_INCHES: return 12.0;
                case DisplayUnitType.DUT_DECIMAL_DEGREES: return 180.0 / Math.PI;
                case DisplayUnitType.DUT_RADIANS: return 1.0;
                default: throw new Autodesk.Revit.Exceptions.ArgumentException("The unit cannot be converted: " + unit);
            }
        }

        private static bool IsAngle(DisplayUnitType unit)
        {
            return unit == DisplayUnitType.DUT_DECIMAL_DEGREES || unit == DisplayUnitType.DUT_RADIANS;
        }

        public static double Convert(double value, DisplayUnitType currentDisplayUnit, DisplayUnitType desiredDisplayUnit)
        {
            if (IsAngle(currentDisplayUnit) != IsAngle(desiredDisplayUnit))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The units are not of the same kind.");
            }
            return ConvertFromInternalUnits(ConvertToInternalUnits(value, currentDisplayUnit), desiredDisplayUnit);
        }

        public static double ConvertToInternalUnits(double value, DisplayUnitType displayUnit)
        {
            return value / PerInternalUnit(displayUnit);
        }

        public static double ConvertFromInternalUnits(double value, DisplayUnitType displayUnit)
        {
            return value * PerInternalUnit(displayUnit);
        }
    }
}
