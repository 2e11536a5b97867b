// Replacement for Xceed.Document.NET's Cell (package not served here): a cell of a table row, holding paragraphs.
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Xceed.Document.NET
{
    public class Cell
    {
        private readonly Document document;

        internal Cell(Document document, W.TableCell xml)
        {
            this.document = document;
            Xml = xml;
        }

        internal W.TableCell Xml { get; }

        public ReadOnlyCollection<Paragraph> Paragraphs =>
            Xml.Elements<W.Paragraph>().Select(p => new Paragraph(document, p)).ToList().AsReadOnly();

        internal int GridSpan
        {
            get => Xml.TableCellProperties?.GridSpan?.Val?.Value ?? 1;
            set => Properties.GridSpan = value > 1 ? new W.GridSpan { Val = value } : null;
        }

        internal int WidthInTwips
        {
            get
            {
                var width = Xml.TableCellProperties?.TableCellWidth?.Width?.Value;
                return width == null ? 0 : int.Parse(width, CultureInfo.InvariantCulture);
            }
            set => Properties.TableCellWidth = new W.TableCellWidth
            {
                Width = value.ToString(CultureInfo.InvariantCulture),
                Type = W.TableWidthUnitValues.Dxa,
            };
        }

        internal W.MergedCellValues VerticalMerge
        {
            set => Properties.VerticalMerge = new W.VerticalMerge { Val = value };
        }

        private W.TableCellProperties Properties =>
            Xml.TableCellProperties ?? (Xml.TableCellProperties = new W.TableCellProperties());

        /// <summary>Adds a paragraph with <paramref name="text"/> at the end of the cell.</summary>
        public Paragraph InsertParagraph(string text)
        {
            var xml = Xml.AppendChild(new W.Paragraph());
            return new Paragraph(document, xml).Append(text);
        }
    }
}
