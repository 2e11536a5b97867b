/*
 * Declares an empty static class meant for set extension methods.
 */
using Autodesk.Revit.DB;

namespace Common
{
    public static class SetExtensions
    { }
}
