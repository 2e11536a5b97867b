/*
 * Declares an empty internal static class meant for element extension methods.
 */
namespace MepConnection
{
    using Autodesk.Revit.DB;
    using Common;

    using Ext = RevitCommon.ElementExt;
    internal static class ElementExtensions
    {
    }
}
