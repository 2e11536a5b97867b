/*
 * Extension methods that change a WPF window's native style bits, place it relative to a Revit
 * UIView, tell whether it is shown modally and expose its native handle. The style methods read
 * the style with GetWindowLong32, set or clear one bit, write it back and then call SetWindowPos
 * with SWP_FRAMECHANGED so the frame is redrawn with the new style. Positioning reads DPI from
 * WpfDpiUtil to convert device pixels into WPF units. The style and handle methods need a window
 * whose native handle already exists.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using Point = System.Windows.Point;

#pragma warning disable 1591
// ReSharper disable InconsistentNaming

namespace UiCommon
{
    public static class WpfWindowExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void EnableMaximizeBox(this Window window, bool isDisable)
        {
            //https://msdn.microsoft.com/en-us/library/windows/desktop/ms632680(v=vs.85).aspx#styles

            int GWL_STYLE = -16;
            int WS_MAXIMIZEBOX = 0x00010000;

            int SWP_NOSIZE = 0x0001;
            int SWP_NOMOVE = 0x0002;
            int SWP_FRAMECHANGED = 0x0020;

            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(window).Handle;
            int windowLong = PInvoke.GetWindowLong32(hwnd, GWL_STYLE);

            // A true isDisable clears the maximize-box bit and a false one sets it, leaving every
            // other style bit as read.
            if (isDisable)
                windowLong &= ~WS_MAXIMIZEBOX;
            else
                windowLong |= WS_MAXIMIZEBOX;

            PInvoke.SetWindowLong(hwnd, GWL_STYLE, windowLong);
            // SWP_NOMOVE and SWP_NOSIZE make SetWindowPos ignore the zero position and size
            // arguments, so only the frame change takes effect.
            PInvoke.SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, (uint)(SWP_NOMOVE | SWP_NOSIZE | SWP_FRAMECHANGED));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void EnableMinimizeBox(this Window window, bool isDisable)
        {
            //https://msdn.microsoft.com/en-us/library/windows/desktop/ms632680(v=vs.85).aspx#styles
            int GWL_STYLE = -16;
            int WS_MINIMIZEBOX = 0x00020000;

            int SWP_NOSIZE = 0x0001;
            int SWP_NOMOVE = 0x0002;
            int SWP_FRAMECHANGED = 0x0020;

            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(window).Handle;
            int windowLong = PInvoke.GetWindowLong32(hwnd, GWL_STYLE);

            // Same bit logic as EnableMaximizeBox, applied to the minimize-box bit.
            if (isDisable)
                windowLong &= ~WS_MINIMIZEBOX;
            else
                windowLong |= WS_MINIMIZEBOX;

            PInvoke.SetWindowLong(hwnd, GWL_STYLE, windowLong);
            PInvoke.SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, (uint)(SWP_NOMOVE | SWP_NOSIZE | SWP_FRAMECHANGED));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetRawPosition(this Window w, int left, int top)
        {
            if (w != null)
            {
                // Manual startup location is required, otherwise WPF places the window by its
                // startup rule instead of the Left and Top set below.
                w.WindowStartupLocation = WindowStartupLocation.Manual;

                double dpiX = WpfDpiUtil.DpiX;
                double dpiY = WpfDpiUtil.DpiY;

                var tdpiX = dpiX/96;
                var tdpiY = dpiY/96;

                // For example, at a DpiX of 144 the factor is 1.5, so a left of 300 device pixels
                // becomes 300 / 1.5 - 6 = 194.
                w.Left = left/tdpiX - 6;
                w.Top  = top/tdpiY  - 6;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetStartLocation(this Window w, UIView uiv)
        {
            if (w != null)
            {
                // uiv is checked only when w is not null, so a null window makes the whole call do
                // nothing.
                uiv.AssertNotNull("uiv");
                Rectangle windowRectangle = uiv.GetWindowRectangle();
                // The rectangle's Left and Top are passed as device pixels, and SetRawPosition
                // converts them to WPF units.
                SetRawPosition(w, windowRectangle.Left, windowRectangle.Top);
            }
        }

        /// <summary>
        /// https://stackoverflow.com/questions/2585645/how-to-know-if-a-window-is-shown-using-showdialog
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsModal(this Window window)
        {
            // Reads the private _showingAsDialog field of Window by reflection; if that field
            // cannot be found, the method returns false instead of throwing.
            FieldInfo fi = typeof(Window).GetField("_showingAsDialog", BindingFlags.NonPublic | BindingFlags.Instance);
            return fi != null && (bool)fi.GetValue(window);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IntPtr GetHandle(this Window window)
        {
            return new System.Windows.Interop.WindowInteropHelper(window).Handle;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static NativeWindow ToNativeWindow(this Window window)
        {
            // Wraps the same handle that GetHandle returns, so it is IntPtr.Zero until the native
            // window exists.
            return new NativeWindow(GetHandle(window));
        }
    }
}
