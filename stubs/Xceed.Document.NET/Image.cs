// Replacement for Xceed.Document.NET's Image (package not served here): an image file added to a document.
using System.IO;

namespace Xceed.Document.NET
{
    public class Image
    {
        internal Image(string id, string fileName, byte[] data)
        {
            Id = id;
            FileName = fileName;
            Data = data;
        }

        /// <summary>The relationship id of the image part.</summary>
        public string Id { get; }

        internal string FileName { get; }

        internal byte[] Data { get; }

        /// <summary>The picture of this image, <paramref name="height"/> by <paramref name="width"/> pixels.</summary>
        public Picture CreatePicture(int height, int width)
        {
            return new Picture(Id, Path.GetFileName(FileName), height, width);
        }
    }
}
