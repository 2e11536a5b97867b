// Replacement for Xceed.Document.NET's Paragraph (package not served here): a paragraph of the document; formatting applies to the text last appended.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Xceed.Document.NET
{
    public class Paragraph
    {
        private const long EmusPerPixel = 9525;

        private readonly Document document;

        private readonly List<W.Run> lastRuns = new List<W.Run>();

        internal Paragraph(Document document, W.Paragraph xml)
        {
            this.document = document;
            Xml = xml;
        }

        internal W.Paragraph Xml { get; }

        public Alignment Alignment
        {
            get
            {
                var value = Xml.ParagraphProperties?.Justification?.Val?.Value;
                if (value == W.JustificationValues.Center) return Alignment.center;
                if (value == W.JustificationValues.Right) return Alignment.right;
                if (value == W.JustificationValues.Both) return Alignment.both;
                return Alignment.left;
            }
            set
            {
                W.JustificationValues val;
                switch (value)
                {
                    case Alignment.center: val = W.JustificationValues.Center; break;
                    case Alignment.right: val = W.JustificationValues.Right; break;
                    case Alignment.both: val = W.JustificationValues.Both; break;
                    default: val = W.JustificationValues.Left; break;
                }
                Properties.Justification = new W.Justification { Val = val };
            }
        }

        /// <summary>Space before the paragraph, in points.</summary>
        public float LineSpacingBefore
        {
            get => ToPoints(Xml.ParagraphProperties?.SpacingBetweenLines?.Before?.Value);
            set => Spacing.Before = ToTwips(value);
        }

        /// <summary>Space after the paragraph, in points.</summary>
        public float LineSpacingAfter
        {
            get => ToPoints(Xml.ParagraphProperties?.SpacingBetweenLines?.After?.Value);
            set => Spacing.After = ToTwips(value);
        }

        private W.ParagraphProperties Properties =>
            Xml.ParagraphProperties ?? (Xml.ParagraphProperties = new W.ParagraphProperties());

        private W.SpacingBetweenLines Spacing =>
            Properties.SpacingBetweenLines ?? (Properties.SpacingBetweenLines = new W.SpacingBetweenLines());

        public Paragraph Append(string text)
        {
            lastRuns.Clear();
            if (string.IsNullOrEmpty(text))
            {
                return this;
            }
            var run = new W.Run();
            // Only line ends become breaks in this stub, and a tab stays a plain character inside
            // the text, whereas Xceed writes a tab in appended text as a Word tab element.
            var lines = text.Replace("\r\n", "\n").Split('\n');
            for (var i = 0; i < lines.Length; i++)
            {
                if (i > 0)
                {
                    run.AppendChild(new W.Break());
                }
                run.AppendChild(new W.Text(lines[i]) { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve });
            }
            Xml.AppendChild(run);
            lastRuns.Add(run);
            return this;
        }

        public Paragraph AppendPicture(Picture picture)
        {
            if (picture == null)
            {
                throw new ArgumentNullException(nameof(picture));
            }
            lastRuns.Clear();
            var run = new W.Run(new W.Drawing(NewInline(picture, document.NextDrawingId())));
            Xml.AppendChild(run);
            lastRuns.Add(run);
            return this;
        }

        /// <summary>Sets the size, in points, of the text last appended (of the paragraph mark when none was).</summary>
        public Paragraph FontSize(double fontSize)
        {
            if (fontSize <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(fontSize));
            }
            var halfPoints = ((int)Math.Round(fontSize * 2)).ToString(CultureInfo.InvariantCulture);
            if (lastRuns.Count == 0)
            {
                var mark = Properties.ParagraphMarkRunProperties ?? (Properties.ParagraphMarkRunProperties = new W.ParagraphMarkRunProperties());
                mark.RemoveAllChildren<W.FontSize>();
                mark.RemoveAllChildren<W.FontSizeComplexScript>();
                mark.Append(new W.FontSize { Val = halfPoints }, new W.FontSizeComplexScript { Val = halfPoints });
                return this;
            }
            foreach (var run in lastRuns)
            {
                var properties = run.RunProperties ?? (run.RunProperties = new W.RunProperties());
                properties.FontSize = new W.FontSize { Val = halfPoints };
                properties.FontSizeComplexScript = new W.FontSizeComplexScript { Val = halfPoints };
            }
            return this;
        }

        /// <summary>Space after the paragraph, in points.</summary>
        public Paragraph SpacingAfter(double spacingAfter)
        {
            LineSpacingAfter = (float)spacingAfter;
            return this;
        }

        /// <summary>Space before the paragraph, in points.</summary>
        public Paragraph SpacingBefore(double spacingBefore)
        {
            LineSpacingBefore = (float)spacingBefore;
            return this;
        }

        internal bool HasContent => Xml.Elements<W.Run>().Any();

        private static float ToPoints(string twips)
        {
            return twips == null ? 0f : float.Parse(twips, CultureInfo.InvariantCulture) / 20f;
        }

        private static string ToTwips(float points)
        {
            return ((int)Math.Round(points * 20)).ToString(CultureInfo.InvariantCulture);
        }

        private static DW.Inline NewInline(Picture picture, uint id)
        {
            var cx = picture.Width * EmusPerPixel;
            var cy = picture.Height * EmusPerPixel;
            var name = picture.Name ?? "Picture " + id;
            return new DW.Inline(
                new DW.Extent { Cx = cx, Cy = cy },
                new DW.EffectExtent { LeftEdge = 0L, TopEdge = 0L, RightEdge = 0L, BottomEdge = 0L },
                new DW.DocProperties { Id = id, Name = name },
                new DW.NonVisualGraphicFrameDrawingProperties(new A.GraphicFrameLocks { NoChangeAspect = true }),
                new A.Graphic(
                    new A.GraphicData(
                        new PIC.Picture(
                            new PIC.NonVisualPictureProperties(
                                new PIC.NonVisualDrawingProperties { Id = 0U, Name = name },
                                new PIC.NonVisualPictureDrawingProperties()),
                            new PIC.BlipFill(
                                new A.Blip { Embed = picture.Id },
                                new A.Stretch(new A.FillRectangle())),
                            new PIC.ShapeProperties(
                                new A.Transform2D(
                                    new A.Offset { X = 0L, Y = 0L },
                                    new A.Extents { Cx = cx, Cy = cy }),
                                new A.PresetGeometry(new A.AdjustValueList()) { Preset = A.ShapeTypeValues.Rectangle })))
                    { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" }))
            {
                DistanceFromTop = 0U,
                DistanceFromBottom = 0U,
                DistanceFromLeft = 0U,
                DistanceFromRight = 0U,
            };
        }
    }
}
