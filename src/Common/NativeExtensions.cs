/*
 * Helpers for driving native windows. WindowExtensions toggles the minimize and maximize buttons
 * of a WPF window by editing its Win32 style bits. NativeWindowExt recognises buttons by class
 * name and caption, and makes a window act by sending messages or synthesizing an Escape key.
 * WindowMessage holds the message ids those helpers pass. Each style change reads GWL_STYLE, edits
 * one bit, writes it back, and then calls SetWindowPos so the frame is redrawn.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Forms;

namespace Common
{
    public static class WindowExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void EnableMaximizeBox(this Window window, bool isDisable)
        {
            const int GWL_STYLE = -16;
            const int WS_MAXIMIZEBOX = 0x10000;

            const int SWP_NOSIZE = 0x0001;
            const int SWP_NOMOVE = 0x0002;
            const int SWP_FRAMECHANGED = 0x0020;

            // WindowInteropHelper.Handle is IntPtr.Zero until the window's native handle exists,
            // so call this after SourceInitialized or Show.
            var hwnd = new System.Windows.Interop.WindowInteropHelper(window).Handle;

            var value = PInvoke.GetWindowLong32(hwnd, GWL_STYLE);

            //是否启用可最大化
            if (isDisable)
            {
                // Despite the method name, true clears the button bit and false sets it. For
                // example, a style of 0x30000 & ~0x10000 gives 0x20000, and every other bit is
                // kept.
                value &= ~WS_MAXIMIZEBOX; //~为取反pc对应掩码为1的位(除去WS_MAXIMIZEBOX)
            }
            else
            {
                value |= WS_MAXIMIZEBOX; //|pc两个对应掩码相或为1的部分(mask|WS_MAXIMIZEBOX)
            }

            PInvoke.SetWindowLong(hwnd, GWL_STYLE, value);

            // Style changes are not applied to the frame until SetWindowPos runs with
            // SWP_FRAMECHANGED. SWP_NOSIZE and SWP_NOMOVE make the zero size and position
            // arguments ignored.
            PInvoke.SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_FRAMECHANGED);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void EnableMinimizeBox(this Window window, bool isDisable)
        {
            const int GWL_STYLE = -16;
            const int WS_MINIMIZEBOX = 0x20000;

            const int SWP_NOSIZE = 0x0001;
            const int SWP_NOMOVE = 0x0002;
            const int SWP_FRAMECHANGED = 0x0020;

            var hwnd = new System.Windows.Interop.WindowInteropHelper(window).Handle;

            // This is the same read-modify-write as in EnableMaximizeBox, applied to the 0x20000
            // minimize bit; isDisable true again removes it.
            var value = PInvoke.GetWindowLong32(hwnd, GWL_STYLE);

            //是否启用可最小化
            if (isDisable)
            {
                value &= ~WS_MINIMIZEBOX; //~为取反pc对应掩码为1的位(除去WS_MINIMIZEBOX)
            }
            else
            {
                value |= WS_MINIMIZEBOX; //|pc两个对应掩码相或为1的部分(mask|WS_MINIMIZEBOX)
            }

            PInvoke.SetWindowLong(hwnd, GWL_STYLE, value);

            PInvoke.SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_FRAMECHANGED);
        }
    }

    public static class NativeWindowExt
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsRevitFinishButton(this NativeWindow window)
        {
            // The class name must equal Button exactly, while the caption may match either the
            // Chinese or the English word, ignoring case.
            return window.ClassName.Equals("Button", StringComparison.Ordinal) &&
                   (window.Title.Equals("完成", StringComparison.OrdinalIgnoreCase) ||
                    window.Title.Equals("Finish", StringComparison.OrdinalIgnoreCase));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsRevitCancelButton(this NativeWindow window)
        {
            return window.ClassName.Equals("Button", StringComparison.Ordinal) &&
                   (window.Title.Equals("取消", StringComparison.OrdinalIgnoreCase) ||
                    window.Title.Equals("Cancel", StringComparison.OrdinalIgnoreCase));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SendClick(this NativeWindow window)
        {
            window.SendSetMessage(WindowMessage.WM_CLICK, 0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SendClose(this NativeWindow window)
        {
            window.SendSetMessage(WindowMessage.WM_CLOSE, 0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SendEscape(this NativeWindow window)
        {
            // SendKeys delivers input to whichever window is active. So the current foreground
            // window is saved, the target is brought forward, Escape is sent and waited on, and
            // then focus is handed back.
            var foreWindow = NativeWindow.GetForegroundWindow();
            window.SetForeground();
            SendKeys.SendWait("{ESC}");
            foreWindow.SetForeground();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void KeyboardEscape(this NativeWindow window)
        {
            // Unlike SendEscape, this does not restore the previous foreground window. Key code 27
            // is pressed with flags 0 and then released with flag 0x0002.
            window.SetForeground();
            //1. KEYDOWN
            PInvoke.keybd_event(27, 0, 0, IntPtr.Zero);

            //2. KEYUP
            PInvoke.keybd_event(27, 0, (uint)(0x0002), IntPtr.Zero);
        }
    }

    /// <summary>
    /// Message ids passed to SendSetMessage; in this file only WM_CLICK and WM_CLOSE are used.
    /// </summary>
    public class WindowMessage
    {
        public const int WM_CLOSE = 0x0010;

        public const int WM_CLICK = 0xF5;

        public const int WM_MOUSEMOVE = 0x0200;

        public const int WM_LBUTTONDOWN = 0x0201;

        public const int WM_LBUTTONUP = 0x0202;

        public const int WM_LBUTTONDBLCLK = 0x0203;

        public const int WM_RBUTTONDOWN = 0x0204;

        public const int WM_RBUTTONUP = 0x0205;

        public const int WM_RBUTTONDBLCLK = 0x0206;

        public const int WM_MBUTTONDOWN = 0x0207;

        public const int WM_MBUTTONUP = 0x0208;

        public const int WM_MBUTTONDBLCLK = 0x0209;

        public const int WM_MOUSEWHEEL = 0x020A;

        public const int WM_XBUTTONDOWN = 0x020B;

        public const int WM_XBUTTONUP = 0x020C;

        public const int WM_XBUTTONDBLCLK = 0x020D;

        public const int WM_MOUSEHWHEEL = 0x020E;

        public const int WM_KEYDOWN = 0x0100;

        public const int WM_KEYUP = 0x0101;

        public const int WM_CHAR = 0x0102;

        public const int WM_DEADCHAR = 0x0103;

        public const int WM_SYSKEYDOWN = 0x0104;

        public const int WM_SYSKEYUP = 0x0105;

        public const int WM_SYSCHAR = 0x0106;

        public const int WM_SYSDEADCHAR = 0x0107;
    }
}
