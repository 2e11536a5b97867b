// Replacement for Xceed.Document.NET's Alignment (package not served here): the horizontal alignment of a paragraph or table.
namespace Xceed.Document.NET
{
    public enum Alignment
    {
        left,
        center,
        right,
        both,
    }
}
