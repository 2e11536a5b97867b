/*
 * Writes crossing-clearance results: the nine clash-style columns plus a tenth showing the
 * clearance limit from the rule that produced each record. Records that are not CrossResultRecord
 * still use a row and a number but are left empty.
 */
using System;
using System.Runtime.CompilerServices;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Common;

namespace Detection
{
    [CLSCompliant(false)]
    public class ExportExcelCross1 : ExportExcelBase
    {
        #region 构造函数
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExportExcelCross1(ExportData exportData) : base(exportData)
        {
            // Ten columns: serial or name, four for each element, and the clearance column.
            ColumnCount = 10;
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
            // Header labels the tenth column as a clearance in millimetres; the value comes from
            // the rule record's Distance.
            Sheet.Cells[Row, 10].Value = "交叉净距(mm)";

            SetTitleRowStyle();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ExportRecord(IResultRecord record)
        {
            Row = Row + 1;
            Index = Index + 1;

            var crossRecord = record as CrossResultRecord;
            if (crossRecord == null) return;

            string name = crossRecord.Name;

            Sheet.Cells[Row, 1].Value = name;
            
            Sheet.Cells[Row, 2].Value = crossRecord.ElemWrap1.CategoryName;
            Sheet.Cells[Row, 3].Value = crossRecord.ElemWrap1.FamilyName;
            Sheet.Cells[Row, 4].Value = crossRecord.ElemWrap1.SymbolName;
            Sheet.Cells[Row, 5].Value = crossRecord.ElemWrap1.IdValue;
            Sheet.Cells[Row, 6].Value = crossRecord.ElemWrap2.CategoryName;
            Sheet.Cells[Row, 7].Value = crossRecord.ElemWrap2.FamilyName;
            Sheet.Cells[Row, 8].Value = crossRecord.ElemWrap2.SymbolName;
            Sheet.Cells[Row, 9].Value = crossRecord.ElemWrap2.IdValue;

            // The distance shown is the rule's threshold, not a measured gap, so the cell reads as
            // "less than" that limit.
            var ruleRecord = crossRecord.GetRuleRecord() as CrossRuleRecord;
            // "#." rounds to a whole number with no decimals: a Distance of 150.6 gives "< 151". A
            // Distance that rounds to zero prints no digit, giving just "< ".
            var distance = string.Format("< {0:#.}", ruleRecord.Distance);
            Sheet.Cells[Row, 10].Value = distance;
        }
        #endregion
    }
}
