// Replacement for Xceed.Document.NET's Document (package not served here): a Word document held as an Open XML body until it is saved.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using W = DocumentFormat.OpenXml.Wordprocessing;

[assembly: InternalsVisibleTo("Xceed.Words.NET")]

namespace Xceed.Document.NET
{
    public abstract class Document : IDisposable
    {
        private readonly List<Image> images = new List<Image>();

        private uint lastDrawingId;

        protected Document()
        {
            Xml = new W.Document(new W.Body(NewSectionProperties()));
        }

        /// <summary>The document's body, in Open XML.</summary>
        protected internal W.Document Xml { get; }

        /// <summary>The images added to the document, to be stored as its image parts.</summary>
        internal IReadOnlyList<Image> Images => images;

        private W.Body Body => Xml.Body;

        public Paragraph InsertParagraph()
        {
            return InsertParagraph(string.Empty);
        }

        public Paragraph InsertParagraph(string text)
        {
            var xml = new W.Paragraph();
            InsertInBody(xml);
            var paragraph = new Paragraph(this, xml);
            paragraph.Append(text);
            return paragraph;
        }

        public Table AddTable(int rowCount, int columnCount)
        {
            if (rowCount < 1 || columnCount < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(rowCount), "A table needs at least one row and one column.");
            }
            return new Table(this, rowCount, columnCount);
        }

        public Table InsertTable(Table table)
        {
            if (table == null)
            {
                throw new ArgumentNullException(nameof(table));
            }
            var xml = table.Xml.Parent == null ? table.Xml : (W.Table)table.Xml.CloneNode(true);
            InsertInBody(xml);
            return xml == table.Xml ? table : new Table(this, xml);
        }

        public Image AddImage(string filename)
        {
            var image = new Image("rIdImage" + (images.Count + 1), filename, File.ReadAllBytes(filename));
            images.Add(image);
            return image;
        }

        /// <summary>Ends the current section with a paragraph; what follows starts on a new page.</summary>
        public void InsertSectionPageBreak(bool trackChanges = false)
        {
            var sectionProperties = NewSectionProperties();
            sectionProperties.PrependChild(new W.SectionType { Val = W.SectionMarkValues.NextPage });
            InsertInBody(new W.Paragraph(new W.ParagraphProperties(sectionProperties)));
        }

        public virtual void Dispose()
        {
        }

        internal uint NextDrawingId()
        {
            return ++lastDrawingId;
        }

        private void InsertInBody(DocumentFormat.OpenXml.OpenXmlElement element)
        {
            // The body's own section properties stay its last child.
            var last = Body.Elements<W.SectionProperties>().LastOrDefault();
            if (last != null)
            {
                Body.InsertBefore(element, last);
            }
            else
            {
                Body.AppendChild(element);
            }
        }

        private static W.SectionProperties NewSectionProperties()
        {
            // A4 with one-inch margins, in twentieths of a point.
            return new W.SectionProperties(
                new W.PageSize { Width = 11906U, Height = 16838U },
                new W.PageMargin { Top = 1440, Bottom = 1440, Left = 1440U, Right = 1440U, Header = 720U, Footer = 720U, Gutter = 0U });
        }
    }
}
