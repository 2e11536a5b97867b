/*
 * Shows the title of the window under the cursor in a message box each time the right mouse button
 * is pressed, using application-level hooks from the MouseKeyHook library. The hook is installed
 * in the constructor and released by Dispose, so an instance keeps reporting until it is disposed.
 */
using System;
using System.Windows.Forms;
using Common;
using Gma.System.MouseKeyHook;
using System.Runtime.CompilerServices;

namespace RevitCommon
{
    public class MouseOnWindowMonitor : IDisposable
    {
        IKeyboardMouseEvents _m_Events;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MouseOnWindowMonitor()
        {
            Subscribe();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Subscribe()
        {
            _m_Events = Hook.AppEvents();
            _m_Events.MouseDownExt += GlobalHookMouseDownExt;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void GlobalHookMouseDownExt(object sender, MouseEventExtArgs e)
        {
            // Presses of other buttons are ignored.
            if (e.Button != MouseButtons.Right) return;

            var handle = Common.NativeWindow.GetWindowFromPoint(e.X, e.Y);
            // No box appears when no window is found at the point.
            if (handle != null)
            {
                MessageBox.Show(handle.Title);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            _m_Events?.Dispose();
        }
    }
}
