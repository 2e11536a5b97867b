/*
 * Fills a four-column Word table with one row per parallel record. Each row holds the record name,
 * the distance from its rule, and a description of each of the two elements. InitTable sizes the
 * table to the record count. ExportRecord writes the row chosen by the shared Index counter.
 */
using System;
using System.Linq;
using Xceed.Document.NET;
using Xceed.Words.NET;

namespace Detection
{
    /// <summary>
    /// 导出相关数据到docx文件－－平行检查－－平行对矩阵
    /// </summary>
    [System.CLSCompliant(false)]
    public class ExportWordParallel1 : ExportWordBase
    {
        /// <summary>
        /// 给派生类用的构造器
        /// </summary>
        /// <param name="exportData">导出的相关数据</param>
        public ExportWordParallel1(ExportData exportData)
            : base(exportData)
        {
        }
        /// <inheritdoc cref="ExportWordBase.InitTable"/>
        protected override void InitTable()
        {
            // Widths match the four columns; the narrow second column holds only the distance
            // text.
            var widths = new[] {
                40f, 60f, 210f, 210f
            };

            //引用
            Table = Document.AddTable(ExportData.Records.Count, 4);

            Table.Design = TableDesign.TableGrid;

            Table.Alignment = Alignment.left;
            
            Table.SetWidths(widths);
        }
        ///<inheritdoc cref="ExportWordBase.ExportRecord(IResultRecord)"/>
        protected override void ExportRecord(IResultRecord record)
        {
            // Rows are zero-based: the record read while Index is 0 goes to the first row, and
            // Index becomes 1 for the next record.
            var rowIndex = Index;

            var indexString = (++Index).ToString();

            var parallelInfo = record as ParallelResultRecord;

            var nameString = parallelInfo.Name;

            Table.Rows[rowIndex].Cells[0].Paragraphs[0].Append(nameString);


            // The distance cell is filled only when the rule record is a ParallelRuleRecord; any
            // other rule, or none, leaves it empty.
            var distance = parallelInfo.GetRuleRecord();
            var crossDealInfoDistance = distance as ParallelRuleRecord;

            // For example, a Distance of 100 gives the text "<100mm".
            var firString = (crossDealInfoDistance == null) ? string.Empty : string.Format("<{0}mm", crossDealInfoDistance.Distance);

            Table.Rows[rowIndex].Cells[1].Paragraphs[0].Append(firString).FontSize(9);


            // Element text is read through the IResultRecord interface, as category, family and
            // symbol names, then the ID, at 9-point size.
            var twoString = string.Format("{0} {1} {2} ID：{3}",
                record.ElemWrap1.CategoryName,
                record.ElemWrap1.FamilyName,
                record.ElemWrap1.SymbolName,
                record.ElemWrap1.IdValue);

            Table.Rows[rowIndex].Cells[2].Paragraphs[0].Append(twoString).FontSize(9);



            var threeString = string.Format("{0} {1} {2} ID：{3}",
                record.ElemWrap2.CategoryName,
                record.ElemWrap2.FamilyName,
                record.ElemWrap2.SymbolName,
                record.ElemWrap2.IdValue);

            Table.Rows[rowIndex].Cells[3].Paragraphs[0].Append(threeString).FontSize(9);
        }
    }
}
