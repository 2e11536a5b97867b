// Stand-in for the host's UIFramework.ControlHelper (UIFramework).
using Autodesk.Windows;

namespace UIFramework
{
    public static class ControlHelper
    {
        /// <summary>The command id of a ribbon item, that is its Id.</summary>
        public static string GetCommandId(RibbonItem item)
        {
            return item?.Id;
        }
    }
}
