// Replacement for Gma.System.MouseKeyHook's IKeyboardMouseEvents (package not served here): the keyboard and mouse events of a hook.
using System;
using System.Windows.Forms;

namespace Gma.System.MouseKeyHook
{
    public interface IKeyboardMouseEvents : IDisposable
    {
        event KeyEventHandler KeyDown;

        event KeyEventHandler KeyUp;

        event EventHandler<MouseEventExtArgs> MouseMoveExt;

        event EventHandler<MouseEventExtArgs> MouseDownExt;

        event EventHandler<MouseEventExtArgs> MouseUpExt;
    }
}
