// Replacement for Xceed.Document.NET's Picture (package not served here): an image shown at a size, to append to a paragraph.
namespace Xceed.Document.NET
{
    public class Picture
    {
        internal Picture(string id, string name, int height, int width)
        {
            Id = id;
            Name = name;
            Height = height;
            Width = width;
        }

        /// <summary>The relationship id of the image part.</summary>
        public string Id { get; }

        public string Name { get; }

        /// <summary>Height in pixels.</summary>
        public int Height { get; }

        /// <summary>Width in pixels.</summary>
        public int Width { get; }
    }
}
