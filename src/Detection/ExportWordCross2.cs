/*
 * Lays out cross-check results as a Word table in which each record fills a band of three rows by
 * three columns. InitTable creates all rows from the record count, and each ExportRecord call
 * fills the band chosen by the inherited Index counter, then advances it. Column 0 holds the
 * captured picture merged over the band. The first row shows the record name beside a distance
 * threshold taken from the record's rule. The second row lists the two elements' details, and the
 * third holds two label cells.
 */
using System;
using System.Linq;
using Xceed.Document.NET;
using Xceed.Words.NET;

namespace Detection
{
    [CLSCompliant(false)]
    public class ExportWordCross2 : ExportWordBase
    {
        public ExportWordCross2(ExportData exportData)
            : base(exportData)
        {

        }
        /// <summary>
        /// Three rows per record, so 5 records give 15 rows. Column widths are 200 for the picture
        /// and 160 for each text column.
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
            // Band start: Index 3 writes rows 9 to 11. This only stays inside the table if Index
            // counts 0, 1, 2 and so on with one call per record.
            var rowIndex = Index * 3;
            // Requires a CrossResultRecord; any other type makes the as-cast null and the next
            // member access throws.
            var crossRecord = record as CrossResultRecord;
            Table.MergeCellsInColumn(0, rowIndex, rowIndex + 2);

            #region 图片

            if (record.CapturedImage != null)
            {
                // The image path joins the result's captured-images folder with the file name. The
                // 2-point spacing increases pad the picture inside its cell.
                var imageDir = crossRecord.Result.GetCapturedImagesDir();
                var imagePath = System.IO.Path.Combine(imageDir, record.CapturedImage.FileName);
                var image = Document.AddImage(imagePath);
                var picture = image.CreatePicture(PictureHeight, PictureWidth);
                Table.Rows[rowIndex].Cells[0].Paragraphs[0]
                     .AppendPicture(picture);
                Table.Rows[rowIndex].Cells[0].Paragraphs[0].LineSpacingBefore += 2.0f;
                Table.Rows[rowIndex].Cells[0].Paragraphs[0].LineSpacingAfter += 2.0f;
            }
            #endregion
            // If the rule is missing or is not a CrossRuleRecord, the distance falls back to 0.
            // The int cast truncates, so a Distance of 12.7 prints as "<12mm".
            var rule = crossRecord.GetRuleRecord() as CrossRuleRecord;
            var distance = rule == null ? 0 : (int)rule.Distance;
            var name = crossRecord.Name;
            // Unlike the collision layout, this first row leaves cells 1 and 2 unmerged: the name
            // is on the left and the threshold text on the right.
            Table.Rows[rowIndex].Cells[1].Paragraphs[0]
                        .Append(name)
                        .FontSize(9);
            Table.Rows[rowIndex].Cells[2].Paragraphs[0]
                        .Append($"<{distance}mm")
                        .FontSize(9);

            #region Element 1

            // The existing first paragraph takes the category; each InsertParagraph adds a
            // separate line for family, symbol and id.
            Table.Rows[rowIndex + 1].Cells[1].Paragraphs[0]
                         .Append(crossRecord.ElemWrap1.CategoryName)
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);

            Table.Rows[rowIndex + 1].Cells[1]
                         .InsertParagraph(crossRecord.ElemWrap1.FamilyName)
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);

            Table.Rows[rowIndex + 1].Cells[1]
                         .InsertParagraph(crossRecord.ElemWrap1.SymbolName)
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);

            Table.Rows[rowIndex + 1].Cells[1]
                         .InsertParagraph(crossRecord.ElemWrap1.IdValue.ToString())
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);
            #endregion

            #region Element 2

            Table.Rows[rowIndex + 1].Cells[2].Paragraphs[0]
                         .Append(crossRecord.ElemWrap2.CategoryName)
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);

            Table.Rows[rowIndex + 1].Cells[2]
                         .InsertParagraph(crossRecord.ElemWrap2.FamilyName)
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);

            Table.Rows[rowIndex + 1].Cells[2]
                         .InsertParagraph(crossRecord.ElemWrap2.SymbolName)
                         .FontSize(9)
                         .SpacingAfter(4)
                         .SpacingBefore(4);

            Table.Rows[rowIndex + 1].Cells[2]
                         .InsertParagraph(crossRecord.ElemWrap2.IdValue.ToString())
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
            // Incrementing after writing is what sends the next record to the next band.
            Index++;
        }
    }
}
