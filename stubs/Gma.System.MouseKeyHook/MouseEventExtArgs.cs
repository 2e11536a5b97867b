// Replacement for Gma.System.MouseKeyHook's MouseEventExtArgs (package not served here): mouse event data that a handler can mark handled.
using System.Windows.Forms;

namespace Gma.System.MouseKeyHook
{
    public class MouseEventExtArgs : MouseEventArgs
    {
        public MouseEventExtArgs(MouseButtons button, int clicks, int x, int y, int delta)
            : base(button, clicks, x, y, delta)
        {
        }

        public bool Handled { get; set; }
    }
}
