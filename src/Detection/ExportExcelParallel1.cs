/*
 * Writes parallel-clearance results: the nine pair columns plus a tenth showing the clearance
 * limit of the rule behind each record. Each method advances the shared Row counter before
 * writing. Records that are not ParallelResultRecord still use a row and a number but are left
 * empty.
 */
using System;
using System.Runtime.CompilerServices;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Common;

namespace Detection
{
    [CLSCompliant(false)]
    public class ExportExcelParallel1 : ExportExcelBase
    {
        #region 构造函数
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExportExcelParallel1(ExportData exportData) : base(exportData)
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
            // Header labels the tenth column as a parallel clearance in millimetres, filled from
            // the rule record's Distance.
            Sheet.Cells[Row, 10].Value = "平行净距(mm)";

            SetTitleRowStyle();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ExportRecord(IResultRecord record)
        {
            Row = Row + 1;
            Index = Index + 1;

            var parallelRecord = record as ParallelResultRecord;
            if (parallelRecord == null) return;

            string name = parallelRecord.Name;

            Sheet.Cells[Row, 1].Value = name;
            
            Sheet.Cells[Row, 2].Value = parallelRecord.ElemWrap1.CategoryName;
            Sheet.Cells[Row, 3].Value = parallelRecord.ElemWrap1.FamilyName;
            Sheet.Cells[Row, 4].Value = parallelRecord.ElemWrap1.SymbolName;
            Sheet.Cells[Row, 5].Value = parallelRecord.ElemWrap1.IdValue;
            Sheet.Cells[Row, 6].Value = parallelRecord.ElemWrap2.CategoryName;
            Sheet.Cells[Row, 7].Value = parallelRecord.ElemWrap2.FamilyName;
            Sheet.Cells[Row, 8].Value = parallelRecord.ElemWrap2.SymbolName;
            Sheet.Cells[Row, 9].Value = parallelRecord.ElemWrap2.IdValue;

            // The value shown is the rule's threshold rather than a measured gap, hence the "<"
            // prefix.
            var ruleRecord = parallelRecord.GetRuleRecord() as ParallelRuleRecord;
            // "#." rounds to a whole number with no decimals: a Distance of 80.2 gives "< 80". A
            // Distance that rounds to zero prints no digit, giving "< ".
            var distance = string.Format("< {0:#.}", ruleRecord.Distance);
            Sheet.Cells[Row, 10].Value = distance;
        }
        #endregion
    }
}
