// Runtime stand-in of WPF's System.Windows.Controls.ProgressBar (PresentationFramework) under Mono, not used at compile time: a progress bar's state; nothing is shown.
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    public class ProgressBar : RangeBase
    {
        public bool IsIndeterminate { get; set; }
    }
}
