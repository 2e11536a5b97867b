// Stand-in for the host's Autodesk.Windows.RibbonToolTip (AdWindows).
using System;

namespace Autodesk.Windows
{
    public class RibbonToolTip
    {
        public string Title { get; set; }

        public object Content { get; set; }

        public object ExpandedContent { get; set; }

        public Uri ExpandedVideo { get; set; }
    }
}
