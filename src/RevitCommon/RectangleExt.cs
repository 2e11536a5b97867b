/*
 * Formats a Revit Rectangle's left, top, right and bottom values as one bracketed string, and
 * prints "<null>" for a null reference.
 */
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace RevitCommon
{
    public static class RectangleExt
    {
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static string ToString2(this Rectangle rect)
        {
            if ((object)rect == null)
            {
                return "<null>";
            }
            return $"[Rectangle: {rect.Left}, {rect.Top}, {rect.Right}, {rect.Bottom}]";
        }
    }
}
