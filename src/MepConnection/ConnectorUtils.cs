/*
 * Declares an internal static class in this namespace that has no members.
 */
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using RevitCommon;

namespace MepConnection
{
    internal static class ConnectorUtils
    {

    }
}
