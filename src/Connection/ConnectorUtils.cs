using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace Connection
{
    /// <summary>
    /// 连接件工具
    /// </summary>
    internal static class ConnectorUtils
    {
    }
}
