// Stand-in for the host's Autodesk.Internal.Windows.RibbonItemExecutedEventArgs (AdWindows).
using System;
using Autodesk.Windows;

namespace Autodesk.Internal.Windows
{
    public class RibbonItemExecutedEventArgs : EventArgs
    {
        public RibbonItemExecutedEventArgs(RibbonItem item)
        {
            Item = item;
        }

        public RibbonItem Item { get; }
    }
}
