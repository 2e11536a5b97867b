// Replacement for Xceed.Document.NET's Table (package not served here): a table of the document, in Open XML.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Xceed.Document.NET
{
    public class Table
    {
        // Default column widths share the A4 text width (one-inch margins), in twentieths of a point.
        private const int TextWidth = 9026;

        private readonly Document document;

        private TableDesign design = TableDesign.TableNormal;

        internal Table(Document document, int rowCount, int columnCount)
        {
            this.document = document;
            var width = (TextWidth / columnCount).ToString(CultureInfo.InvariantCulture);
            Xml = new W.Table(
                new W.TableProperties(
                    new W.TableWidth { Width = "0", Type = W.TableWidthUnitValues.Auto },
                    new W.TableLook { Val = "04A0" }),
                new W.TableGrid(Enumerable.Range(0, columnCount).Select(i => new W.GridColumn { Width = width })));
            for (var r = 0; r < rowCount; r++)
            {
                Xml.AppendChild(new W.TableRow(Enumerable.Range(0, columnCount).Select(c => new W.TableCell(
                    new W.TableCellProperties(new W.TableCellWidth { Width = width, Type = W.TableWidthUnitValues.Dxa }),
                    new W.Paragraph()))));
            }
        }

        internal Table(Document document, W.Table xml)
        {
            this.document = document;
            Xml = xml;
        }

        internal W.Table Xml { get; }

        public List<Row> Rows => Xml.Elements<W.TableRow>().Select(r => new Row(document, r)).ToList();

        public TableDesign Design
        {
            get => design;
            set
            {
                design = value;
                var properties = Properties;
                // Xceed applies a design by pointing the table at a named table style. This stub
                // writes no style: it writes six direct single-line borders for TableGrid and
                // clears the borders for any other design.
                properties.TableBorders = value == TableDesign.TableGrid
                    ? new W.TableBorders(
                        new W.TopBorder { Val = W.BorderValues.Single, Size = 4U, Space = 0U, Color = "auto" },
                        new W.LeftBorder { Val = W.BorderValues.Single, Size = 4U, Space = 0U, Color = "auto" },
                        new W.BottomBorder { Val = W.BorderValues.Single, Size = 4U, Space = 0U, Color = "auto" },
                        new W.RightBorder { Val = W.BorderValues.Single, Size = 4U, Space = 0U, Color = "auto" },
                        new W.InsideHorizontalBorder { Val = W.BorderValues.Single, Size = 4U, Space = 0U, Color = "auto" },
                        new W.InsideVerticalBorder { Val = W.BorderValues.Single, Size = 4U, Space = 0U, Color = "auto" })
                    : null;
            }
        }

        public Alignment Alignment
        {
            get
            {
                var value = Xml.GetFirstChild<W.TableProperties>()?.TableJustification?.Val?.Value;
                if (value == W.TableRowAlignmentValues.Center) return Alignment.center;
                if (value == W.TableRowAlignmentValues.Right) return Alignment.right;
                return Alignment.left;
            }
            set
            {
                W.TableRowAlignmentValues val;
                switch (value)
                {
                    case Alignment.center: val = W.TableRowAlignmentValues.Center; break;
                    case Alignment.right: val = W.TableRowAlignmentValues.Right; break;
                    default: val = W.TableRowAlignmentValues.Left; break;
                }
                Properties.TableJustification = new W.TableJustification { Val = val };
            }
        }

        private W.TableProperties Properties =>
            Xml.GetFirstChild<W.TableProperties>() ?? Xml.PrependChild(new W.TableProperties());

        /// <summary>Sets the column widths, in points, on the grid and on every cell.</summary>
        public void SetWidths(float[] widths)
        {
            if (widths == null)
            {
                throw new ArgumentNullException(nameof(widths));
            }
            var twips = widths.Select(w => (int)Math.Round(w * 20)).ToArray();
            var columns = Xml.GetFirstChild<W.TableGrid>().Elements<W.GridColumn>().ToList();
            for (var i = 0; i < columns.Count && i < twips.Length; i++)
            {
                columns[i].Width = twips[i].ToString(CultureInfo.InvariantCulture);
            }
            foreach (var row in Rows)
            {
                var column = 0;
                foreach (var cell in row.Cells)
                {
                    var span = cell.GridSpan;
                    var width = 0;
                    for (var i = column; i < column + span && i < twips.Length; i++)
                    {
                        width += twips[i];
                    }
                    cell.WidthInTwips = width;
                    column += span;
                }
            }
        }

        /// <summary>Merges the cells of a column from <paramref name="startRow"/> to <paramref name="endRow"/> (inclusive) into one.</summary>
        public void MergeCellsInColumn(int columnIndex, int startRow, int endRow)
        {
            var rows = Rows;
            if (startRow < 0 || endRow >= rows.Count || startRow >= endRow)
            {
                throw new IndexOutOfRangeException();
            }
            for (var r = startRow; r <= endRow; r++)
            {
                var cells = rows[r].Cells;
                if (columnIndex < 0 || columnIndex >= cells.Count)
                {
                    throw new IndexOutOfRangeException();
                }
                cells[columnIndex].VerticalMerge = r == startRow ? W.MergedCellValues.Restart : W.MergedCellValues.Continue;
            }
        }
    }
}
