/*
 * Lays out collision results as a Word table in which each record fills its own band of three rows
 * by three columns. InitTable sizes the whole table up front from the record count, and each
 * ExportRecord call writes the next band, picked by the inherited Index counter that it increments
 * at the end. In a band, column 0 holds the captured picture across all three rows. The first row
 * carries the record name over columns 1 and 2, the second lists the two elements side by side,
 * and the third holds two label cells.
 */
using System;
using System.Linq;
using Xceed.Document.NET;
using Xceed.Words.NET;

namespace Detection
{
    [CLSCompliant(false)]
    public class ExportWordCollision2 : ExportWordBase
    {
        public ExportWordCollision2(ExportData exportData)
            : base(exportData)
        {

        }
        /// <summary>
        /// Creates every row at once, 3 per record, so 4 records give a 12 by 3 grid. The widths
        /// 200, 160 and 160 make the picture column wider than the two text columns.
        /// </summary>
        protected override void InitTable()
        {
            var widths = new[]
            {
                200f, 160f, 160f
            };
            Table = Document.AddTable(ExportData.Records.Count * 3, 3);
            Table.Design = TableDesign.TableGrid;
            Table.Alignment = Alignment.left;
            Table.SetWidths(widths);
        }
        protected override void ExportRecord(IResultRecord record)
        {
            // Start of this record's band: with Index 2 it writes rows 6, 7 and 8. The last
            // record, Index Count-1, ends on the final row InitTable created, so Index must start
            // at 0 and rise by one per record.
            var rowIndex = Index * 3;
            // The record must be a CollisionResultRecord; otherwise the as-cast yields null and
            // the first member access below throws.
            var collisionRecord = record as CollisionResultRecord;
            Table.MergeCellsInColumn(0, rowIndex, rowIndex + 2);

            #region 图片

            if (record.CapturedImage != null)
            {
                // The file name is resolved against the captured-images folder of the record's
                // result. The extra 2 points before and after keep the picture off the cell
                // borders.
                var imageDir = collisionRecord.Result.GetCapturedImagesDir();
                var imagePath = System.IO.Path.Combine(imageDir, record.CapturedImage.FileName);
                var image = Document.AddImage(imagePath);
                var picture = image.CreatePicture(PictureHeight, PictureWidth);
                Table.Rows[rowIndex].Cells[0].Paragraphs[0]
                     .AppendPicture(picture);
                Table.Rows[rowIndex].Cells[0].Paragraphs[0].LineSpacingBefore += 2.0f;
                Table.Rows[rowIndex].Cells[0].Paragraphs[0].LineSpacingAfter += 2.0f;
            }
            #endregion
            //colspan="2"
            Table.Rows[rowIndex].MergeCells(1, 2);
            var name = collisionRecord.Name;

            // After MergeCells, cell 1 is the merged cell, so the name spans both text columns.
            Table.Rows[rowIndex].Cells[1].Paragraphs[0]
                        .Append(name)
                        .FontSize(9);

            #region Element 1

            // The first field goes into the cell's existing paragraph and each later field into a
            // new one, so category, family, symbol and id sit on separate lines.
            Table.Rows[rowIndex + 1].Cells[1].Paragraphs[0]
                         .Append(collisionRecord.ElemWrap1.CategoryName)
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);

            Table.Rows[rowIndex + 1].Cells[1]
                         .InsertParagraph(collisionRecord.ElemWrap1.FamilyName)
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);

            Table.Rows[rowIndex + 1].Cells[1]
                         .InsertParagraph(collisionRecord.ElemWrap1.SymbolName)
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);

            Table.Rows[rowIndex + 1].Cells[1]
                         .InsertParagraph(collisionRecord.ElemWrap1.IdValue.ToString())
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);
            #endregion

            #region Element 2

            Table.Rows[rowIndex + 1].Cells[2].Paragraphs[0]
                         .Append(collisionRecord.ElemWrap2.CategoryName)
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);

            Table.Rows[rowIndex + 1].Cells[2]
                         .InsertParagraph(collisionRecord.ElemWrap2.FamilyName)
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);

            Table.Rows[rowIndex + 1].Cells[2]
                         .InsertParagraph(collisionRecord.ElemWrap2.SymbolName)
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);

            Table.Rows[rowIndex + 1].Cells[2]
                         .InsertParagraph(collisionRecord.ElemWrap2.IdValue.ToString())
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);

            #endregion

            //描述
            Table.Rows[rowIndex + 2].Cells[1].Paragraphs[0]
                 .Append("描述：")
                 .FontSize(9)
                 .SpacingAfter(4)
                 .SpacingBefore(4);
            //审核
            Table.Rows[rowIndex + 2].Cells[2].Paragraphs[0]
                 .Append("审核：")
                 .FontSize(9)
                 .SpacingAfter(4)
                 .SpacingBefore(4);
            // Advancing here moves the next call to the following band of rows.
            Index++;
        }
    }
}
