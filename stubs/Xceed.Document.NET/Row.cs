// Replacement for Xceed.Document.NET's Row (package not served here): a row of a table.
using System;
using System.Collections.Generic;
using System.Linq;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Xceed.Document.NET
{
    public class Row
    {
        private readonly Document document;

        internal Row(Document document, W.TableRow xml)
        {
            this.document = document;
            Xml = xml;
        }

        internal W.TableRow Xml { get; }

        public List<Cell> Cells => Xml.Elements<W.TableCell>().Select(c => new Cell(document, c)).ToList();

        /// <summary>Merges the cells from <paramref name="startIndex"/> to <paramref name="endIndex"/> (inclusive) into the first; their text moves into it.</summary>
        public void MergeCells(int startIndex, int endIndex)
        {
            var cells = Cells;
            if (startIndex < 0 || endIndex >= cells.Count || startIndex >= endIndex)
            {
                throw new IndexOutOfRangeException();
            }
            var first = cells[startIndex];
            var span = first.GridSpan;
            var width = first.WidthInTwips;
            foreach (var cell in cells.Skip(startIndex + 1).Take(endIndex - startIndex))
            {
                span += cell.GridSpan;
                width += cell.WidthInTwips;
                foreach (var paragraph in cell.Paragraphs.Where(p => p.HasContent))
                {
                    paragraph.Xml.Remove();
                    first.Xml.AppendChild(paragraph.Xml);
                }
                cell.Xml.Remove();
            }
            first.GridSpan = span;
            first.WidthInTwips = width;
        }
    }
}
