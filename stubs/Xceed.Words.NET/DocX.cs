// Replacement for Xceed.Words.NET's DocX (package not served here): a .docx document built in memory and written by Save.
using System;
using System.IO;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Xceed.Words.NET
{
    public class DocX : Xceed.Document.NET.Document
    {
        private readonly string fileName;

        private DocX(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>A new, empty document for <paramref name="filename"/>; nothing is written before <see cref="Save"/>.</summary>
        public static DocX Create(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException(nameof(filename));
            }
            return new DocX(filename);
        }

        /// <summary>Writes the document to its file as a Word package, with its images as image parts.</summary>
        public void Save()
        {
            var directory = Path.GetDirectoryName(Path.GetFullPath(fileName));
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            using (var package = WordprocessingDocument.Create(fileName, WordprocessingDocumentType.Document))
            {
                var mainPart = package.AddMainDocumentPart();
                mainPart.Document = (W.Document)Xml.CloneNode(true);
                foreach (var image in Images)
                {
                    var imagePart = mainPart.AddImagePart(GetImagePartType(image.Id, image.FileName), image.Id);
                    using (var stream = new MemoryStream(image.Data))
                    {
                        imagePart.FeedData(stream);
                    }
                }
                mainPart.Document.Save();
            }
        }

        private static ImagePartType GetImagePartType(string id, string fileName)
        {
            switch (Path.GetExtension(fileName)?.ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg":
                    return ImagePartType.Jpeg;
                case ".gif":
                    return ImagePartType.Gif;
                case ".bmp":
                    return ImagePartType.Bmp;
                case ".tif":
                case ".tiff":
                    return ImagePartType.Tiff;
                case ".png":
                    return ImagePartType.Png;
                default:
                    throw new NotSupportedException($"Image '{fileName}' ({id}) is not of a supported type.");
            }
        }
    }
}
