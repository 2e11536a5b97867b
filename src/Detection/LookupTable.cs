/*
 * Maps a requested size to a standard size from a table loaded from CSV. A caller passes a value
 * in decimal feet and a column, either by index or by a title name matched without regard to case.
 * LookupImpl converts the value into the unit of the first column title and returns the first row
 * entry that is not below it, converted back to feet. A value past the last row is extended from
 * the largest entry, using the overflow step that SizeStepConfig holds for the table's
 * LookupTableType. Titles and Data must be filled, as LookupTableManager does, before any lookup.
 */
using AppContext;
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Linq;
using Common;

namespace Detection
{
    public class LookupTable
    {
        /// <summary>
        /// Tolerance for the row match in LookupImpl. It is applied after unit conversion, so the
        /// same number counts in the table's own unit, whether that is millimeters or inches.
        /// </summary>
        public const double Tolerance = 0.0032808398950131233;

        #region Public methods

        /// <summary>
        /// Fixed step per table type and unit. Any unit other than millimeters or decimal inches
        /// throws, and so does any table type other than Pipe or Conduit.
        /// </summary>
        public static double GetStepSize(LookupTableType tableType, DisplayUnitType unitType)
        {
            switch (tableType)
            {
                case LookupTableType.Pipe:
                    {
                        switch (unitType)
                        {
                            case DisplayUnitType.DUT_MILLIMETERS: return 200; // 毫米
                            case DisplayUnitType.DUT_DECIMAL_INCHES: return 8; // 英寸
                            default: throw ExceptionHelper.ArgumentOutOfRange("unitType", unitType);
                        }
                    }
                case LookupTableType.Conduit:
                    {
                        switch (unitType)
                        {
                            case DisplayUnitType.DUT_MILLIMETERS: return 50; // 毫米
                            case DisplayUnitType.DUT_DECIMAL_INCHES: return 2; // 英寸
                            default: throw ExceptionHelper.ArgumentOutOfRange("unitType", unitType);
                        }
                    }
                default: throw ExceptionHelper.ArgumentOutOfRange("tableType", tableType);
            }
        }

        public int GetColumnCount()
        {
            return this.Titles.Count;
        }

        /// <summary>
        /// A linear scan that ignores case and returns the first matching title's position, which
        /// is also the column's position in every Data row. It returns -1 when no title matches.
        /// </summary>
        public int GetColumnIndex(string columnName)
        {
            for (int i = 0; i < this.Titles.Count; i++)
            {
                var title = this.Titles[i];
                if (title.Name.Equals(columnName, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        public double GetMaxData(string columnName)
        {
            var columnIndex = GetColumnIndex(columnName);
            return GetMaxData(columnIndex);
        }

        /// <summary>
        /// Treats the last row as holding the largest values, which is true only when the file
        /// lists rows in ascending order of that column. An empty Data list throws
        /// InvalidOperationException, and an out-of-range index throws from the row indexer.
        /// </summary>
        public double GetMaxData(int columnIndex)
        {
            var lastRow = this.Data.LastOrDefault();
            if (lastRow == null)
            {
                throw new InvalidOperationException("查找表格式错误。");
            }

            return lastRow[columnIndex];
        }

        /// <summary>
        /// The value is taken as decimal feet and the result comes back in decimal feet. The
        /// overflow step is chosen from this table's LookupTableType property.
        /// </summary>
        public double Lookup(LookupTableType tableType, double value, int colIndex = 0)
        {
            var result = this.LookupImpl(value, colIndex, DisplayUnitType.DUT_DECIMAL_FEET, out var resultType);
            return result;
        }

        public double Lookup(LookupTableType tableType, double value, string name)
        {
            // An unknown name yields -1, which LookupImpl rejects with an out-of-range exception.
            var colIndex = GetColumnIndex(name);
            return Lookup(tableType, value, colIndex);
        }

        #endregion

        #region Public properties

        public string FilePath { get; set; }

        public LookupTableType LookupTableType { get; set; }

        /// <summary>
        /// Holds one entry per header cell, with null for a blank cell, so that indexes line up
        /// with Data columns.
        /// </summary>
        public IList<LookupTableColumnTitle> Titles { get; } = new List<LookupTableColumnTitle>();

        /// <summary>
        /// Each row has exactly as many values as the header had cells, which ReadCsv enforces.
        /// </summary>
        public IList<IList<double>> Data { get; } = new List<IList<double>>();

        #endregion

        #region Private helper methods

        private double LookupImpl(double value, int columnIndex, DisplayUnitType valueUnitType, out DisplayUnitType resultUnitType)
        {
            // Checked first, so a bad index fails with an argument error instead of inside the row
            // scan.
            if (columnIndex < 0 || columnIndex >= this.GetColumnCount())
            {
                throw ExceptionHelper.ArgumentOutOfRange("columnIndex", columnIndex);
            }

            // 表格中的数据与文档尺寸单位不一定相同（如表格为公制，项目为英制）
            ArgumentHelperExtensions.AssertNotNullOrEmpty(this.Titles, "Titles");
            // Every column is read and converted in the unit of the first title, so all columns
            // are assumed to share it.
            resultUnitType = this.Titles.First().GetUnitType();
            var convertedValue = UnitUtils.Convert(value, valueUnitType, resultUnitType);
            // Picks the first row for which GreaterThan, given Tolerance, does not report the
            // converted value as above the entry. For example, with rows 50, 100 and 150 and a
            // request of 80, the row holding 100 is chosen.
            var row = this.Data.FirstOrDefault(dr =>
            {
                var samValue = dr[columnIndex];
                return !convertedValue.GreaterThan(samValue, LookupTable.Tolerance);
            });
            double convertedResult;
            if (row != null)
            {
                convertedResult = row[columnIndex];
            }
            else
            {
                // 超出范围计算结果
                var maxData = GetMaxData(columnIndex);

                // The overflow step is used exactly as SizeStepConfig stores it, with no unit
                // conversion, so it counts in the table's unit. A table type without a case leaves
                // the step at 0.
                var delta = convertedValue - maxData;
                double step = 0;
                switch (LookupTableType)
                {
                    case LookupTableType.Pipe: step = SizeStepConfig.PipeTableOverflowStep; break;
                    case LookupTableType.Conduit: step = SizeStepConfig.ConduitTableOverflowStep; break;
                    default: break;
                }

                // Whatever GetCeiling returns for the excess and the step is added to the largest
                // entry. A value past the end of the table therefore still gets a result instead
                // of an exception.
                var steps = delta.GetCeiling(step);
                convertedResult = maxData + steps;
            }

            // Converts back, so callers receive the unit they passed in.
            return UnitUtils.Convert(convertedResult, resultUnitType, valueUnitType);
        }

        #endregion
    }
}
