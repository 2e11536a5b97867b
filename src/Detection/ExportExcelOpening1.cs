/*
 * Writes opening results to an eleven-column worksheet: the two elements of each pair in columns
 * 2–9, then the family and type of the opening element in columns 10 and 11. Each method advances
 * the shared Row counter before writing, and a record that is not an OpeningResultRecord still
 * uses a row and a number but stays empty.
 */
using System;
using System.Runtime.CompilerServices;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Common;

namespace Detection
{
    [CLSCompliant(false)]
    public class ExportExcelOpening1 : ExportExcelBase
    {
        #region 构造函数
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExportExcelOpening1(ExportData exportData) : base(exportData)
        {
            // Eleven columns: the nine pair columns plus two for the opening element.
            ColumnCount = 11;
        }
        #endregion

        #region 受保护的方法
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ExportTitleRow()
        {
            Row = Row + 1;
            Sheet.Cells[Row, 1].Value = "序号";
            Sheet.Cells[Row, 2].Value = "主体类别";
            Sheet.Cells[Row, 3].Value = "主体族名称";
            Sheet.Cells[Row, 4].Value = "主体类型";
            Sheet.Cells[Row, 5].Value = "主体ID";
            Sheet.Cells[Row, 6].Value = "对象类别";
            Sheet.Cells[Row, 7].Value = "对象族名称";
            Sheet.Cells[Row, 8].Value = "对象类型";
            Sheet.Cells[Row, 9].Value = "对象ID";
            // The last two headers name the embedded family and its type.
            Sheet.Cells[Row, 10].Value = "预埋族名称";
            Sheet.Cells[Row, 11].Value = "预埋族类型";

            SetTitleRowStyle();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ExportRecord(IResultRecord record)
        {
            Row = Row + 1;
            Index = Index + 1;

            var openingRecord = record as OpeningResultRecord;
            if (openingRecord == null) return;

            string name = openingRecord.Name;

            // Column 1 takes the record's Name, not the Index counter.
            Sheet.Cells[Row, 1].Value = name;
            
            Sheet.Cells[Row, 2].Value = openingRecord.ElemWrap1.CategoryName;
            Sheet.Cells[Row, 3].Value = openingRecord.ElemWrap1.FamilyName;
            Sheet.Cells[Row, 4].Value = openingRecord.ElemWrap1.SymbolName;
            Sheet.Cells[Row, 5].Value = openingRecord.ElemWrap1.IdValue;
            Sheet.Cells[Row, 6].Value = openingRecord.ElemWrap2.CategoryName;
            Sheet.Cells[Row, 7].Value = openingRecord.ElemWrap2.FamilyName;
            Sheet.Cells[Row, 8].Value = openingRecord.ElemWrap2.SymbolName;
            Sheet.Cells[Row, 9].Value = openingRecord.ElemWrap2.IdValue;
            
            // The opening element only contributes its family and type names; its category and id
            // are not written.
            Sheet.Cells[Row, 10].Value = openingRecord.OpeningElemWrap.FamilyName;
            Sheet.Cells[Row, 11].Value = openingRecord.OpeningElemWrap.SymbolName;
        }
        #endregion
    }
}
