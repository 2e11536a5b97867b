/*
 * Holds one parsed CSV header cell, made of a name, a parameter-type text and a unit text, and
 * turns the two texts into Revit enum values. Matching ignores case, and any text outside the
 * listed cases throws ArgumentException.
 */
using System;
using AppContext;
using Common;
using Autodesk.Revit.DB;

namespace Detection
{
    public class LookupTableColumnTitle
    {
        #region Public properties

        public string Name { get; set; }

        public string ParamTypeString { get; set; }

        public string UnitString { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Lowercased before matching, so Length and LENGTH both give ParameterType.Length.
        /// </summary>
        public ParameterType GetParamType()
        {
            ArgumentHelperExtensions.AssertNotNullOrEmpty(this.ParamTypeString, "ParamTypeString");

            var typeString = this.ParamTypeString.ToLower();
            switch (typeString)
            {
                case "length": return ParameterType.Length;
                case "number": return ParameterType.Number;
                case "area": return ParameterType.Area;
                case "angle": return ParameterType.Angle;
                default: throw new ArgumentException("不支持的参数类型 " + typeString + "。");
            }
        }


        /// <summary>
        /// LookupTable converts every column with the first title's result, so only millimeters and
        /// inches can serve as a table unit. Null or empty text fails the assertion before the
        /// switch is reached.
        /// </summary>
        public DisplayUnitType GetUnitType()
        {
            ArgumentHelperExtensions.AssertNotNullOrEmpty(this.UnitString, "UnitString");

            var typeString = this.UnitString.ToLower();
            switch (typeString)
            {
                case "millimeters": return DisplayUnitType.DUT_MILLIMETERS;
                case "inches": return DisplayUnitType.DUT_DECIMAL_INCHES;
                default: throw new ArgumentException("不支持的单位类型 " + typeString + "。");
            }
        }

        #endregion
    }
}
