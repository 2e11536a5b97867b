// Stand-in for the host's Autodesk.Windows.ComponentManager (AdWindows): the one ribbon of the session.
using System;
using Autodesk.Internal.Windows;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        public static RibbonControl Ribbon { get; } = new RibbonControl();

        /// <summary>The host's main window handle; there is no window here.</summary>
        public static IntPtr ApplicationWindow { get; set; } = IntPtr.Zero;

        public static event EventHandler<RibbonItemExecutedEventArgs> ItemExecuted;

        /// <summary>Raises ItemExecuted; called when a ribbon item has run its command.</summary>
        public static void OnItemExecuted(RibbonItem item)
        {
            ItemExecuted?.Invoke(null, new RibbonItemExecutedEventArgs(item));
        }
    }
}
