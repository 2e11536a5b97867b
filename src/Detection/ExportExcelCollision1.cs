/*
 * Writes clash results to a nine-column worksheet: one header row, then one row per record
 * describing the two elements of the pair. Each method advances the shared Row counter before
 * writing, so the header and record rows follow one another.
 */
using System;
using System.Runtime.CompilerServices;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Common;

namespace Detection
{
    [CLSCompliant(false)]
    public class ExportExcelCollision1 : ExportExcelBase
    {
        #region 构造函数
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExportExcelCollision1(ExportData exportData) : base(exportData)
        {
            // Nine matches the header cells written in ExportTitleRow, columns 1 to 9.
            ColumnCount = 9;
        }
        #endregion

        #region 受保护的方法
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ExportTitleRow()
        {
            Row = Row + 1;
            // Columns 2–5 describe the first element (category, family, type, id) and columns 6–9
            // describe the second element in the same order.
            Sheet.Cells[Row, 1].Value = "序号";
            Sheet.Cells[Row, 2].Value = "主体类别";
            Sheet.Cells[Row, 3].Value = "主体族名称";
            Sheet.Cells[Row, 4].Value = "主体类型";
            Sheet.Cells[Row, 5].Value = "主体ID";
            Sheet.Cells[Row, 6].Value = "对象类别";
            Sheet.Cells[Row, 7].Value = "对象族名称";
            Sheet.Cells[Row, 8].Value = "对象类型";
            Sheet.Cells[Row, 9].Value = "对象ID";

            SetTitleRowStyle();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ExportRecord(IResultRecord record)
        {
            // Row and Index advance before the type check, so a record that is not a
            // CollisionResultRecord still uses a row, which stays empty, and a number.
            Row = Row + 1;
            Index = Index + 1;

            var collisionRecord = record as CollisionResultRecord;
            if (collisionRecord == null) return;

            string name = collisionRecord.Name;
            
            // Column 1 has the "序号" header but holds the record's Name rather than the Index
            // counter.
            Sheet.Cells[Row, 1].Value = name;

            Sheet.Cells[Row, 2].Value = collisionRecord.ElemWrap1.CategoryName;
            Sheet.Cells[Row, 3].Value = collisionRecord.ElemWrap1.FamilyName;
            Sheet.Cells[Row, 4].Value = collisionRecord.ElemWrap1.SymbolName;
            Sheet.Cells[Row, 5].Value = collisionRecord.ElemWrap1.IdValue;
            Sheet.Cells[Row, 6].Value = collisionRecord.ElemWrap2.CategoryName;
            Sheet.Cells[Row, 7].Value = collisionRecord.ElemWrap2.FamilyName;
            Sheet.Cells[Row, 8].Value = collisionRecord.ElemWrap2.SymbolName;
            Sheet.Cells[Row, 9].Value = collisionRecord.ElemWrap2.IdValue;
        }
        #endregion
    }
}
