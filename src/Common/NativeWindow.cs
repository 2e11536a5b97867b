/*
 * Wraps a Win32 window handle and forwards each query or command to the native calls in PInvoke.
 * An instance holds only the handle, so wrapping a handle never opens or closes anything. Title
 * and ClassName read the text into a new 256-character buffer on each access. Child windows are
 * found by asking GetWindow for the first child and then stepping through its siblings, and the
 * two static methods wrap the foreground window or the window under a screen point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Common
{
    /// <summary>
    /// 以句柄表示的 Win32 窗口。
    /// </summary>
    public class NativeWindow : System.Windows.Forms.IWin32Window
    {
        /// <summary>
        /// GetWindow commands: GW_CHILD yields the child at the top of the Z order, GW_HWNDNEXT the
        /// next window below it, and a zero handle ends the walk.
        /// </summary>
        private const uint GW_HWNDNEXT = 2;
        private const uint GW_CHILD = 5;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NativeWindow(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }

        public string Title
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The capacity counts the terminating null, so at most 255 characters come back.
                var sb = new StringBuilder(256);
                PInvoke.GetWindowText(Handle, sb, sb.Capacity);
                return sb.ToString();
            }
        }

        public string ClassName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var sb = new StringBuilder(256);
                PInvoke.GetClassName(Handle, sb, sb.Capacity);
                return sb.ToString();
            }
        }

        /// <summary>直接子窗口。</summary>
        public NativeWindow[] ChildWindows
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetChildWindows(false, null); }
        }

        /// <summary>
        /// 子窗口中满足条件的窗口，recursive 为 true 时包括所有后代窗口。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NativeWindow[] GetChildWindows(bool recursive, Predicate<NativeWindow> predicate)
        {
            var result = new List<NativeWindow>();
            var child = PInvoke.GetWindow(Handle, GW_CHILD);
            // Depth-first: each child is added before its own descendants. The predicate decides
            // only what is added; when recursive, the descendants of a rejected child are still
            // searched.
            while (child != IntPtr.Zero)
            {
                var window = new NativeWindow(child);
                if (predicate == null || predicate(window)) result.Add(window);
                if (recursive) result.AddRange(window.GetChildWindows(true, predicate));
                child = PInvoke.GetWindow(child, GW_HWNDNEXT);
            }
            return result.ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendSetMessage(int msg, int wParam)
        {
            // The int wParam goes into an IntPtr, lParam is always zero, and the result of
            // SendMessage is discarded.
            PInvoke.SendMessage(Handle, msg, new IntPtr(wParam), IntPtr.Zero);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetForeground()
        {
            return PInvoke.SetForegroundWindow(Handle);
        }

        /// <summary>从最大化或最小化还原。</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Restore()
        {
            return PInvoke.ShowWindow(Handle, WindowShowStyle.Restore);
        }

        /// <summary>移动窗口并改变其大小，Z 序不变。</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetWindowPos(int x, int y, int width, int height)
        {
            // IgnoreZOrder makes the native call ignore the IntPtr.Zero insert-after handle.
            return PInvoke.SetWindowPos(Handle, IntPtr.Zero, x, y, width, height, SetWindowPosFlags.IgnoreZOrder);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static NativeWindow GetForegroundWindow()
        {
            // Wraps the returned handle as it is, with no zero check, unlike GetWindowFromPoint.
            return new NativeWindow(PInvoke.GetForegroundWindow());
        }

        /// <summary>屏幕坐标处的窗口，没有时返回 null。</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static NativeWindow GetWindowFromPoint(int x, int y)
        {
            var handle = PInvoke.WindowFromPoint(new POINT(x, y));
            return handle == IntPtr.Zero ? null : new NativeWindow(handle);
        }
    }
}
