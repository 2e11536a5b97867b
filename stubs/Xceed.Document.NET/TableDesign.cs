// Replacement for Xceed.Document.NET's TableDesign (package not served here): the look of a table.
namespace Xceed.Document.NET
{
    public enum TableDesign
    {
        /// <summary>No borders.</summary>
        TableNormal,

        /// <summary>Single lines around and between all cells.</summary>
        TableGrid,
    }
}
