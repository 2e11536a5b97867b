/*
 * Fills a four-column Word table with one row per opening record. Each row holds the record name,
 * the opening's family and symbol, and the two related elements, with each element's ID on its own
 * line. InitTable sizes the table to the record count. ExportRecord writes the row chosen by the
 * shared Index counter.
 */
using System;
using System.Linq;
using Xceed.Document.NET;
using Xceed.Words.NET;
using Autodesk.Revit.DB.Architecture;

namespace Detection
{
    /// <summary>
    /// 导出相关数据到docx文件－－开洞检查－－洞墙对矩阵
    /// </summary>
    [System.CLSCompliant(false)]
    public class ExportWordOpening1 : ExportWordBase
    {
        /// <summary>
        /// 给派生类用的构造器
        /// </summary>
        /// <param name="exportData">导出的相关数据</param>
        public ExportWordOpening1(ExportData exportData)
            : base(exportData)
        {
        }
        /// <inheritdoc cref="ExportWordBase.InitTable"/>
        protected override void InitTable()
        {
            // One width per column; the two element columns get equal widths.
            var widths = new[] {
                40f, 150f, 165f, 165f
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
            // Rows are zero-based: rowIndex takes Index before the increment, so the first record
            // fills the first row.
            var rowIndex = Index;

            var indexString = (++Index).ToString();

            // The record is cast to OpeningResultRecord to reach OpeningElemWrap, which the other
            // record types do not supply here.
            var aboutInfo = record as OpeningResultRecord;

            var nameString = aboutInfo.Name;

 
            Table.Rows[rowIndex].Cells[0].Paragraphs[0].Append(nameString);


            // The opening cell gets two paragraphs: the family name is appended to the cell's
            // first paragraph, and the symbol name is inserted as a second paragraph below it.
            Table.Rows[rowIndex].Cells[1].Paragraphs[0].Append(aboutInfo.OpeningElemWrap.FamilyName).FontSize(9);
            Table.Rows[rowIndex].Cells[1].InsertParagraph(aboutInfo.OpeningElemWrap.SymbolName).FontSize(9);


            var firString = string.Format("{0} {1}",
                aboutInfo.ElemWrap1.FamilyName,
                aboutInfo.ElemWrap1.SymbolName);
            Table.Rows[rowIndex].Cells[2].Paragraphs[0].Append(firString).FontSize(9);
            // Each element cell likewise puts family and symbol on the first line and the ID in a
            // second paragraph, all at 9-point size.
            Table.Rows[rowIndex].Cells[2].InsertParagraph(string.Format("ID：{0}", aboutInfo.ElemWrap1.IdValue)).FontSize(9);



            var twoString = string.Format("{0} {1}",
                aboutInfo.ElemWrap2.FamilyName,
                aboutInfo.ElemWrap2.SymbolName);
            Table.Rows[rowIndex].Cells[3].Paragraphs[0].Append(twoString).FontSize(9);
            Table.Rows[rowIndex].Cells[3].InsertParagraph(string.Format("ID：{0}", aboutInfo.ElemWrap2.IdValue)).FontSize(9);
        }
    }
}
