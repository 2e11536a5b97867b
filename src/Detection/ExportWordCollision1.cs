/*
 * Fills a three-column Word table with one row per collision record: the record name, then a
 * description of each of the two elements involved. InitTable sizes the table to the record count.
 * ExportRecord writes the row selected by the Index counter shared with the base class.
 */
using System;
using System.Linq;
using Xceed.Document.NET;
using Xceed.Words.NET;

namespace Detection
{
    /// <summary>
    /// 导出相关数据到docx文件－－碰撞检查－－碰撞对矩阵
    /// </summary>
    [System.CLSCompliant(false)]
    public class ExportWordCollision1 : ExportWordBase
    {
        /// <summary>
        /// 给派生类用的构造器
        /// </summary>
        /// <param name="exportData">导出的相关数据</param>
        public ExportWordCollision1(ExportData exportData)
            : base(exportData)
        {
        }
        /// <inheritdoc cref="ExportWordBase.InitTable"/>
        protected override void InitTable()
        {
            // One width per column, matching the three columns created below.
            var widths = new[] {
                40f, 240f, 240f
            };

            //引用
            Table = Document.AddTable(ExportData.Records.Count, 3);

            Table.Design = TableDesign.TableGrid;

            Table.Alignment = Alignment.left;
            
            Table.SetWidths(widths);
        }
        ///<inheritdoc cref="ExportWordBase.ExportRecord(IResultRecord)"/>
        protected override void ExportRecord(IResultRecord record)
        {
            // Rows are zero-based: the first record reads Index 0 into rowIndex, and Index then
            // becomes 1 for the next record.
            var rowIndex = Index;

            var indexString = (++Index).ToString();

            // The record is cast to CollisionResultRecord to read its Name and its two element
            // wrappers.
            var collisionInfo = record as CollisionResultRecord;

            var nameString = collisionInfo.Name;

            Table.Rows[rowIndex].Cells[0].Paragraphs[0].Append(nameString);


            // Each element reads as its category, family and symbol names separated by spaces,
            // then its ID value, and both element cells use 9-point text.
            var firString = string.Format("{0} {1} {2} ID：{3}",
                collisionInfo.ElemWrap1.CategoryName,
                collisionInfo.ElemWrap1.FamilyName,
                collisionInfo.ElemWrap1.SymbolName,
                collisionInfo.ElemWrap1.IdValue);

            Table.Rows[rowIndex].Cells[1].Paragraphs[0].Append(firString).FontSize(9);


            var twoString = string.Format("{0} {1} {2} ID：{3}",
                collisionInfo.ElemWrap2.CategoryName,
                collisionInfo.ElemWrap2.FamilyName,
                collisionInfo.ElemWrap2.SymbolName,
                collisionInfo.ElemWrap2.IdValue);

            Table.Rows[rowIndex].Cells[2].Paragraphs[0].Append(twoString).FontSize(9);
        }
    }
}
