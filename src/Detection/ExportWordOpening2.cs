/*
 * Lays out opening-check results as a Word table in which each record fills a band of three rows
 * by three columns, and all three rows carry data. InitTable allocates the rows from the record
 * count, and each ExportRecord call writes the band at the inherited Index, then increments it.
 * Column 0 holds the picture merged down the band. The first row spans the record name across
 * columns 1 and 2, and the second spans the opening element's family and symbol. The third row
 * puts the two related elements side by side. No label row is written.
 */
using System;
using System.Linq;
using Xceed.Document.NET;
using Xceed.Words.NET;

namespace Detection
{
    [CLSCompliant(false)]
    public class ExportWordOpening2 : ExportWordBase
    {
        public ExportWordOpening2(ExportData exportData)
            : base(exportData)
        {

        }
        /// <summary>
        /// Three rows per record, so 2 records give 6 rows. The picture column is 200 wide and the
        /// two text columns are 160 each.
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
            // Band start: Index 1 writes rows 3, 4 and 5. Index has to advance by exactly one per
            // call for bands to line up with the allocated rows.
            var rowIndex = Index * 3;
            // Despite its name, this variable holds an OpeningResultRecord. A record of another
            // type makes it null, and the member access below throws.
            var collisionRecord = record as OpeningResultRecord;
            Table.MergeCellsInColumn(0, rowIndex, rowIndex + 2);

            #region 图片

            if (record.CapturedImage != null)
            {
                // The image is loaded from the result's captured-images folder plus the record's
                // file name. The spacing is raised by 2 points before and after.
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

            // Cell 1 is the merged cell here, so the name spans both text columns.
            Table.Rows[rowIndex].Cells[1].Paragraphs[0]
                        .Append(name)
                        .FontSize(9);

            //Opening
            Table.Rows[rowIndex + 1].MergeCells(1, 2);
            // The opening row is merged like the first row, so family and symbol span the full
            // text width. Family fills the existing paragraph and symbol gets a new one.
            Table.Rows[rowIndex + 1].Cells[1].Paragraphs[0]
                         .Append(collisionRecord.OpeningElemWrap.FamilyName)
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);

            Table.Rows[rowIndex + 1].Cells[1]
                         .InsertParagraph(collisionRecord.OpeningElemWrap.SymbolName)
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);


            #region Element 1

            // The elements move down to the third row because the opening occupies the second.
            // Each field after the first goes in its own added paragraph.
            Table.Rows[rowIndex + 2].Cells[1].Paragraphs[0]
                         .Append(collisionRecord.ElemWrap1.CategoryName)
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);

            Table.Rows[rowIndex + 2].Cells[1]
                         .InsertParagraph(collisionRecord.ElemWrap1.FamilyName)
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);

            Table.Rows[rowIndex + 2].Cells[1]
                         .InsertParagraph(collisionRecord.ElemWrap1.SymbolName)
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);

            Table.Rows[rowIndex + 2].Cells[1]
                         .InsertParagraph(collisionRecord.ElemWrap1.IdValue.ToString())
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);
            #endregion

            #region Element 2

            Table.Rows[rowIndex + 2].Cells[2].Paragraphs[0]
                         .Append(collisionRecord.ElemWrap2.CategoryName)
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);

            Table.Rows[rowIndex + 2].Cells[2]
                         .InsertParagraph(collisionRecord.ElemWrap2.FamilyName)
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);

            Table.Rows[rowIndex + 2].Cells[2]
                         .InsertParagraph(collisionRecord.ElemWrap2.SymbolName)
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);

            Table.Rows[rowIndex + 2].Cells[2]
                         .InsertParagraph(collisionRecord.ElemWrap2.IdValue.ToString())
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);

            #endregion


            // Moves the next call on to the following three-row band.
            Index++;
        }
    }
}
