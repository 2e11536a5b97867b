/*
 * Lays out parallel-check results as a Word table in which each record fills a band of three rows
 * by three columns. InitTable creates all rows from the record count up front, and each
 * ExportRecord call writes the band at the inherited Index, then advances it. Column 0 holds the
 * picture merged over the band. The first row pairs the record name with a distance threshold read
 * from the record's rule. The second row lists both elements' category, family, symbol and id, and
 * the third carries two label cells.
 */
using System;
using System.Linq;
using Xceed.Document.NET;
using Xceed.Words.NET;

namespace Detection
{
    [System.CLSCompliant(false)]
    public class ExportWordParallel2 : ExportWordBase
    {
        public ExportWordParallel2(ExportData exportData)
            : base(exportData)
        {

        }

        /// <summary>
        /// Allocates 3 rows per record, so 6 records give 18 rows. Widths are 200 for the picture
        /// column and 160 for each text column.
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
            // Band start: Index 4 writes rows 12 to 14. The last record, Index Count-1, ends on
            // the table's final row.
            var rowIndex = Index * 3;
            // Requires a ParallelResultRecord; for other types the as-cast gives null and the
            // following member access throws.
            var parallelRecord = record as ParallelResultRecord;
            Table.MergeCellsInColumn(0, rowIndex, rowIndex + 2);

            #region 图片

            if (record.CapturedImage != null)
            {
                // The picture path combines the result's captured-images folder with the file
                // name. Adding 2 points of spacing before and after pads the picture.
                var imageDir = parallelRecord.Result.GetCapturedImagesDir();
                var imagePath = System.IO.Path.Combine(imageDir, record.CapturedImage.FileName);
                var image = Document.AddImage(imagePath);
                var picture = image.CreatePicture(PictureHeight, PictureWidth);
                Table.Rows[rowIndex].Cells[0].Paragraphs[0]
                     .AppendPicture(picture);
                Table.Rows[rowIndex].Cells[0].Paragraphs[0].LineSpacingBefore += 2.0f;
                Table.Rows[rowIndex].Cells[0].Paragraphs[0].LineSpacingAfter += 2.0f;
            }
            #endregion

            // A missing rule, or one that is not a ParallelRuleRecord, gives a distance of 0. The
            // int cast drops the fraction, so 8.9 shows as "<8mm".
            var rule = parallelRecord.GetRuleRecord() as ParallelRuleRecord;
            var distance = rule == null ? 0 : (int)rule.Distance;
            var name = parallelRecord.Name;
            // The first row's text cells stay separate: the name goes in cell 1 and the threshold
            // in cell 2.
            Table.Rows[rowIndex].Cells[1].Paragraphs[0]
                        .Append(name)
                        .FontSize(9);
            Table.Rows[rowIndex].Cells[2].Paragraphs[0]
                        .Append($"<{distance}mm")
                        .FontSize(9);


            #region Element 1

            // The first field uses the cell's existing paragraph and every later field a new one,
            // giving one line per field.
            Table.Rows[rowIndex + 1].Cells[1].Paragraphs[0]
                         .Append(parallelRecord.ElemWrap1.CategoryName)
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);

            Table.Rows[rowIndex + 1].Cells[1]
                         .InsertParagraph(parallelRecord.ElemWrap1.FamilyName)
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);

            Table.Rows[rowIndex + 1].Cells[1]
                         .InsertParagraph(parallelRecord.ElemWrap1.SymbolName)
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);

            Table.Rows[rowIndex + 1].Cells[1]
                         .InsertParagraph(parallelRecord.ElemWrap1.IdValue.ToString())
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);
            #endregion

            #region Element 2

            Table.Rows[rowIndex + 1].Cells[2].Paragraphs[0]
                         .Append(parallelRecord.ElemWrap2.CategoryName)
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);

            Table.Rows[rowIndex + 1].Cells[2]
                         .InsertParagraph(parallelRecord.ElemWrap2.FamilyName)
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);

            Table.Rows[rowIndex + 1].Cells[2]
                         .InsertParagraph(parallelRecord.ElemWrap2.SymbolName)
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);

            Table.Rows[rowIndex + 1].Cells[2]
                         .InsertParagraph(parallelRecord.ElemWrap2.IdValue.ToString())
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
            // This increment sends the next record to the next band of rows.
            Index++;
        }
    }
}
