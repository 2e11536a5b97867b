// Replacement for Gma.System.MouseKeyHook's hook event source (package not served here): keeps its subscribers; no device input reaches it here.
using System;
using System.Windows.Forms;

namespace Gma.System.MouseKeyHook
{
    internal sealed class KeyboardMouseEvents : IKeyboardMouseEvents
    {
        public event KeyEventHandler KeyDown;

        public event KeyEventHandler KeyUp;

        public event EventHandler<MouseEventExtArgs> MouseMoveExt;

        public event EventHandler<MouseEventExtArgs> MouseDownExt;

        public event EventHandler<MouseEventExtArgs> MouseUpExt;

        public void Dispose()
        {
            // Disposing a hook drops its subscribers, as unhooking does.
            KeyDown = null;
            KeyUp = null;
            MouseMoveExt = null;
            MouseDownExt = null;
            MouseUpExt = null;
        }
    }
}
