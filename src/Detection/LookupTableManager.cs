/*
 * Loads the pipe and conduit lookup tables from their CSV files and caches one LookupTable per
 * table type. The static constructor reads both files on the first use of the class. A missing or
 * malformed file therefore surfaces as a TypeInitializationException and leaves the class
 * unusable. GetTable reloads a type only when it is absent from the cache. ReadCsv takes the first
 * non-blank line as the header and each later non-blank line as a row of numbers.
 */
using AppContext;
using Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Detection
{
    public static class LookupTableManager
    {
        #region Public properties

        /// <summary>
        /// Keyed by table type. Init overwrites any existing entry, so a reload replaces the cached
        /// table.
        /// </summary>
        private static readonly SortedDictionary<LookupTableType, LookupTable> lookupTables = new SortedDictionary<LookupTableType, LookupTable>();

        #endregion

        static LookupTableManager()
        {
            Init();
        }

        #region Public methods

        /// <summary>
        /// Returns null if the type is still absent after loading, while an unsupported type throws
        /// from Init.
        /// </summary>
        public static LookupTable GetTable(LookupTableType tableType)
        {
            if (!lookupTables.ContainsKey(tableType))
            {
                Init(tableType);
            }

            lookupTables.TryGetValue(tableType, out var table);
            return table;
        }
        #endregion

        #region Private helper methods

        private static void Init()
        {
            Init(LookupTableType.Pipe);
            Init(LookupTableType.Conduit);
        }

        /// <summary>
        /// The table type is set on the table after parsing, because LookupImpl picks its overflow
        /// step from it.
        /// </summary>
        private static LookupTable Init(LookupTableType type)
        {
            string path;
            switch (type)
            {
                case LookupTableType.Pipe: path = AppPathUtils.GetPipeLookupTableFile(); break;
                case LookupTableType.Conduit: path = AppPathUtils.GetConduitLookupTableFile(); break;
                default: throw ExceptionHelper.ArgumentOutOfRange("tableType", type);
            }

            var table = ReadCsv(path);
            if (table != null)
            {
                lookupTables[type] = table;

                table.LookupTableType = type;
            }

            return table;
        }

        /// <summary>
        /// Lines are split on every comma with no quoting, so a cell cannot contain a comma. An
        /// empty file yields a table with no titles or rows, which fails only later, when a lookup
        /// checks the column index.
        /// </summary>
        private static LookupTable ReadCsv(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException("filePath");
            }

            var lines = File.ReadAllLines(filePath, Encoding.UTF8); // csv文件编码应为UTF8无BOM
            var table = new LookupTable();

            // 文件路径
            table.FilePath = filePath;

            // 列数
            var colCount = 0;

            var isHeader = true; // 首行
            foreach (var line in lines)
            {
                // Blank lines are skipped anywhere, so blank lines before the header do not become
                // the header.
                if (line.IsNullOrWhiteSpace()) // 去除空白行
                {
                    continue;
                }

                // 按','分割
                var array = line.Split(',');

                if (isHeader) // 首行-表头
                {
                    // 留空的表头视作空引用
                    foreach (var sam in array)
                    {
                        if (string.IsNullOrEmpty(sam))
                        {
                            // 必须添加空引用，否则下标会混乱
                            table.Titles.Add(null);
                            continue;
                        }

                        // 表头栏目使用##分割
                        var titleStrings = sam.Split(new string[] { "##" }, StringSplitOptions.None); // 名称##参数类型##单位，如长度##Length##Millimeters, 直径##Length##Millimeters

                        // A cell with fewer or more than three parts throws, which rejects a
                        // header cell that holds only a name.
                        if (titleStrings.Length != 3)
                        {
                            throw new FormatException("洞口查找表文件格式不正确。");
                        }

                        var title = new LookupTableColumnTitle();
                        title.Name = titleStrings[0];
                        title.ParamTypeString = titleStrings[1];
                        title.UnitString = titleStrings[2];
                        table.Titles.Add(title);
                    }

                    // The count includes blank header cells, so data rows must supply values for
                    // those columns too.
                    colCount = array.Length;
                    isHeader = false;
                }
                else // 数据行
                {
                    if (array.Length != colCount)
                    {
                        throw new FormatException("洞口查找表文件格式不正确。");
                    }

                    var list = new List<double>();
                    // double.TryParse uses the current culture, so the decimal separator in the
                    // file must match it.
                    foreach (var sam in array)
                    {
                        // 数据类型均为Double，若失败则表明文件格式不正确
                        if (!double.TryParse(sam, out var d))
                        {
                            throw new FormatException("洞口查找表文件格式不正确。");
                        }

                        list.Add(d);
                    }

                    // Rows are kept in file order, and LookupTable relies on that order being
                    // ascending.
                    table.Data.Add(list);
                }
            }

            return table;
        }

        #endregion
    }
}
